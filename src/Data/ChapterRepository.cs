/*
 * Maps chapter reads and writes onto stored procedures through Dapper. Each method opens a fresh
 * connection from the injected factory and disposes it when that method returns, so no connection
 * or state is shared between calls.
 */
using Dapper;
using System.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class ChapterRepository : IChapterRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public ChapterRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    public async Task<IReadOnlyList<Chapter>> ListByBookAsync(int bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Copies the rows into a list so the caller gets an IReadOnlyList that no longer depends
        // on the connection disposed at method end.
        var rows = await connection.QueryAsync<Chapter>("dbo.Chapter_ListByBook", new { BookID = bookId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<Chapter?> GetAsync(int chapterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Yields null when the procedure returns no row, and Dapper throws if it returns more than
        // one.
        return await connection.QuerySingleOrDefaultAsync<Chapter>("dbo.Chapter_Get", new { ChapterID = chapterId }, commandType: CommandType.StoredProcedure);
    }

    public async Task<int> SaveAsync(Chapter chapter)
    {
        using var connection = _connectionFactory.CreateConnection();
        // QuerySingleAsync throws unless the procedure returns exactly one row, whose int value
        // becomes the result.
        return await connection.QuerySingleAsync<int>("dbo.Chapter_Save", new
        {
            chapter.ChapterID,
            chapter.BookID,
            chapter.ChapterNumber,
            ChapterTitle = chapter.ChapterTitle,
            chapter.Summary,
            chapter.RevisionStatusID
        }, commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveAsync(int chapterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Chapter_Archive", new { ChapterID = chapterId }, commandType: CommandType.StoredProcedure);
    }
}
