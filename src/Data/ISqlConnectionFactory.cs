/*
 * Declares one factory method that returns a System.Data IDbConnection.
 */
using System.Data;

namespace PlotLine.Data;

public interface ISqlConnectionFactory
{
    IDbConnection CreateConnection();
}
