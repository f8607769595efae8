using Client_App.ViewModels;
using Microsoft.EntityFrameworkCore;
using Models.Collections;
using Models.DBRealization;
using System.Collections.Generic;
using System.Linq;

namespace Client_App.Commands.AsyncCommands.Import;

/// <summary>
/// Импорт организаций, их отчётов и строк из файлов .RAODB.
/// </summary>
public class ImportRaodbAsyncCommand(MainWindowVM mainWindowVM) : ImportBaseAsyncCommand(mainWindowVM)
{
    protected override string Title => "Импорт RAODB";

    protected override string[] Patterns => ["*.RAODB", "*.raodb"];

    /// <summary>
    /// The file is opened read-only: a file without the program's tables throws here and stays as it was.
    /// </summary>
    protected override void ImportFile(string path, List<string> skipped)
    {
        using var source = new DBModel($"{path};Mode=ReadOnly;Pooling=False");
        var organizations = source.ReportsCollection.AsNoTracking().Include(x => x.Master_DB)
            .Include(x => x.Report_Collection).ThenInclude(x => x.Rows).ToList();
        foreach (var organization in organizations)
        {
            var local = Organization(New(organization.Master_DB));
            foreach (var report in organization.Report_Collection) AddReport(local, New(report));
        }
    }

    private static Report New(Report report)
    {
        report.Id = 0;
        foreach (var row in report.Rows) row.Id = 0;
        return report;
    }
}
