/*
 * Gives each test its own SQLite file with a random name and the schema created, and deletes the
 * file on Dispose. Parallel test runs are turned off for the whole assembly, so tests that change
 * the shared culture run one after another.
 */
using BT910.Database;
using Microsoft.EntityFrameworkCore;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BT910.Tests;

// a BT910_DbContext on a temporary SQLite file
internal sealed class TestDatabase : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"bt910-{Guid.NewGuid():N}.db");

    public BT910_DbContext Context { get; }

    public TestDatabase()
    {
        Context = new BT910_DbContext(new DbContextOptionsBuilder<BT910_DbContext>()
            .UseSqlite($"Data Source={_path};Pooling=False").Options);
        Context.Database.EnsureCreated();
    }

    public void Dispose()
    {
        // The context is disposed before the file is deleted.
        Context.Dispose();
        File.Delete(_path);
    }
}
