/*
 * Maps book reads and writes onto stored procedures via Dapper, with one short-lived connection
 * for each method call.
 */
using System.Data;
using Dapper;
using PlotLine.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class BookRepository : IBookRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public BookRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    public async Task<IReadOnlyList<Book>> ListByProjectAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Book>("dbo.Book_ListByProject", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// QuerySingleOrDefaultAsync yields null when the procedure returns no row, which callers see
    /// as a missing book. More than one row makes Dapper throw.
    /// </summary>
    public async Task<Book?> GetAsync(int bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleOrDefaultAsync<Book>("dbo.Book_Get", new { BookID = bookId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Sends the five book fields as named parameters and returns the integer in the single row the
    /// procedure yields. BookID is passed whatever its value, so any choice between insert and
    /// update is made by the procedure.
    /// </summary>
    public async Task<int> SaveAsync(Book book)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.Book_Save", new
        {
            BookID = book.BookID,
            ProjectID = book.ProjectID,
            BookTitle = book.BookTitle,
            BookNumber = book.BookNumber,
            Description = book.Description
        }, commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveAsync(int bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Book_Archive", new { BookID = bookId }, commandType: CommandType.StoredProcedure);
    }
}
