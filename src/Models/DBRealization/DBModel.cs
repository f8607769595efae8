/*
 * EF Core context over one SQLite file named by the path. The constructor creates the folder,
 * hooks entity tracking and creates the schema, and OnConfiguring builds the connection string
 * from Path. StaticConfiguration compares Path with the current database path to decide whether to
 * reuse the context. Organizations, reports, form rows and the Snk and Oplata tables all share
 * this one model.
 */
using Microsoft.EntityFrameworkCore;
using Models.Collections.BuhgalterSnk;
using Models.Collections;
using Models.Forms;
using Models.Forms.Buhgalter.BuhSnkForms.NewBuhSnkForm;
using Models.Forms.Buhgalter.BuhSnkForms.NewBuhSnkForm.NewOplataSnkForm;
using Models.Forms.Form1;
using Models.Forms.Form2;
using Models.Forms.Form5;
using Spravochniki;
using System.IO;

namespace Models.DBRealization;

/// <summary>
/// База отчётов (SQLite). Файл создаётся со схемой, если его нет.
/// </summary>
public class DBModel : DbContext
{
    public string Path { get; }

    public DBModel(string path)
    {
        Path = path;
        // The folder is made first so that SQLite can create a new file there.
        var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        ChangeTracker.Tracked += (_, e) =>
        {
            // Entities loaded by a query start as Unchanged, so later wrapper edits mark them
            // Modified; entities attached in other ways keep their own State, Added when new.
            if (e.FromQuery && e.Entry.Entity is BindableEntity entity) entity.State = EntityState.Unchanged;
        };
        // EnsureCreated builds the tables only when the database has none; an existing database is
        // left as it is.
        Database.EnsureCreated();
    }

    /// <summary>
    /// Each DbSet property calls Set&lt;T&gt;() on every access instead of holding a field.
    /// </summary>
    public DbSet<Reports> ReportsCollection => Set<Reports>();
    public DbSet<Report> ReportCollection => Set<Report>();
    public DbSet<Form> Forms => Set<Form>();

    #region Snk

    public DbSet<Shortage> Shortages => Set<Shortage>();
    public DbSet<TableProduct> TableProducts => Set<TableProduct>();
    public DbSet<TableProductType> TableProductTypes => Set<TableProductType>();
    public DbSet<TableProductSnk> TableProductSnks => Set<TableProductSnk>();
    public DbSet<TableWriteoffSnk> TableWriteoffSnks => Set<TableWriteoffSnk>();
    public DbSet<TableProvider> TableProviders => Set<TableProvider>();
    public DbSet<BuhSnkSprFolder> BuhSnkSprFolders => Set<BuhSnkSprFolder>();
    public DbSet<BuhSnkDocNumProdSenderDate> BuhSnkDocNumProdSenderDates => Set<BuhSnkDocNumProdSenderDate>();
    public DbSet<Oplata84_85> Oplata84_85s => Set<Oplata84_85>();
    public DbSet<Oplata85PostuplenieForm> Oplata85PostuplenieForms => Set<Oplata85PostuplenieForm>();

    #endregion

    /// <summary>
    /// Path is placed after "Data Source=" as it is, so a path followed by
    /// ";Mode=ReadOnly;Pooling=False", as the RAODB import passes, adds those keywords to the
    /// connection string.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) =>
        optionsBuilder.UseSqlite($"Data Source={Path}");

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // An organization and its title report are one-to-one, with the key MasterId on the
        // organization; its other reports are linked by ReportsId.
        modelBuilder.Entity<Reports>().HasOne(x => x.Master_DB).WithOne().HasForeignKey<Reports>(x => x.MasterId);
        modelBuilder.Entity<Reports>().HasMany(x => x.Report_Collection).WithOne(x => x.Reports).HasForeignKey(x => x.ReportsId);
        // Deleting a report also deletes its rows in the database.
        modelBuilder.Entity<Report>().HasMany(x => x.Rows).WithOne(x => x.Report).HasForeignKey(x => x.ReportId).OnDelete(DeleteBehavior.Cascade);
        // Each concrete form type is registered, so EF maps them as subtypes in the hierarchy of
        // the abstract Form behind the Forms set.
        modelBuilder.Entity<Form17>();
        modelBuilder.Entity<Form18>();
        modelBuilder.Entity<Form23>();
        modelBuilder.Entity<Form57>();
    }
}
