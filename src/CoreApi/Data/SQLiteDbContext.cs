using CoreApi.Models;
using Microsoft.EntityFrameworkCore;

namespace CoreApi.Data;

/// <summary>
/// The local SQLite store of requests, in the file named by the ArquivoSQLite setting. Its table
/// is made by the InitialCreate migration.
/// </summary>
public class SQLiteDbContext : DbContext
{
    public DbSet<Requisicoes> Requisicoes { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite("Data Source=" + Path.Combine(AppContext.BaseDirectory, Program.AppConfiguration.ArquivoSQLite));
    }
}
