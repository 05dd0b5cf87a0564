/*
 * Builds unopened MySQL connections from the DefaultConnection string, which is read once at
 * construction.
 */
using MySqlConnector;
using Microsoft.Extensions.Configuration;
using System.Data;

namespace PlotLine.Data;

public sealed class SqlConnectionFactory : ISqlConnectionFactory
{
    private readonly string _connectionString;
    /// <summary>
    /// A missing connection string fails when the factory is constructed, not on the first query.
    /// </summary>
    public SqlConnectionFactory(IConfiguration configuration) => _connectionString = configuration.GetConnectionString("DefaultConnection") ?? throw new InvalidOperationException("DefaultConnection is not configured.");
    public IDbConnection CreateConnection() => new MySqlConnection(_connectionString);
}
