/*
 * Declares one asynchronous call that returns all shared lookup data as a single LookupData
 * object.
 */
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface ILookupRepository
{
    Task<LookupData> GetAllAsync();
}
