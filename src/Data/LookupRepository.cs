/*
 * Loads every lookup list in one stored-procedure round trip and reads its result sets into a
 * single LookupData.
 */
using Dapper;
using System.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class LookupRepository : ILookupRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public LookupRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    public async Task<LookupData> GetAllAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync("dbo.Lookup_All", commandType: CommandType.StoredProcedure);
        // Grid reads consume result sets strictly in sequence, so this property order must match
        // the order the procedure returns them: statuses, time modes, duration units, confidences,
        // then purpose types.
        return new LookupData
        {
            RevisionStatuses = (await result.ReadAsync<RevisionStatus>()).ToList(),
            TimeModes = (await result.ReadAsync<TimeMode>()).ToList(),
            DurationUnits = (await result.ReadAsync<DurationUnit>()).ToList(),
            TimeConfidences = (await result.ReadAsync<TimeConfidence>()).ToList(),
            ScenePurposeTypes = (await result.ReadAsync<ScenePurposeType>()).ToList()
        };
    }
}
