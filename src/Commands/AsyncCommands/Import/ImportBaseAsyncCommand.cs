/*
 * Imports organizations and reports from files the user picks into the local database.
 * AsyncExecute gathers local paths and calls Import, which loads the existing organizations with
 * their master and reports into _organizations. For each file it calls the subclass's ImportFile,
 * which merges through Organization and AddReport. A file that throws is listed as skipped and the
 * others continue; after one save, added reports are marked unchanged, the main list reloads and a
 * summary appears.
 */
using Avalonia.Platform.Storage;
using Client_App.ViewModels;
using Microsoft.EntityFrameworkCore;
using Models.Collections;
using Models.DBRealization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Import;

/// <summary>
/// Основа команд импорта: выбор файлов, слияние организаций и отчётов с локальной базой, уведомление.
/// </summary>
public abstract class ImportBaseAsyncCommand(MainWindowVM mainWindowVM) : BaseAsyncCommand
{
    /// <summary>
    /// Instance state reset at the start of each Import; Organization and AddReport depend on
    /// Import having filled it first.
    /// </summary>
    private List<Reports> _organizations = [];
    private int _organizationsAdded, _reportsAdded;

    protected abstract string Title { get; }

    protected abstract string[] Patterns { get; }

    public override async Task AsyncExecute(object? parameter)
    {
        if (OwnerWindow is not { } owner) return;
        var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = Title,
            AllowMultiple = true,
            FileTypeFilter = [new FilePickerFileType(Title) { Patterns = Patterns }]
        });
        // Files without a local path are dropped, and a cancelled picker gives no paths, so
        // nothing is imported.
        var paths = files.Select(x => x.TryGetLocalPath()).OfType<string>().ToList();
        if (paths.Count > 0) await Import(paths);
    }

    /// <summary>
    /// Импорт выбранных файлов в локальную базу, обновление списка главного окна и уведомление.
    /// </summary>
    public async Task Import(IEnumerable<string> paths)
    {
        var db = StaticConfiguration.DBModel;
        // The masters and reports are loaded up front, so the merge compares them in memory.
        _organizations = db.ReportsCollection.Include(x => x.Master_DB).Include(x => x.Report_Collection).ToList();
        _organizationsAdded = _reportsAdded = 0;
        List<string> skipped = [];
        foreach (var path in paths)
        {
            try
            {
                ImportFile(path, skipped);
            }
            catch (Exception)
            {
                // Any exception marks the file as skipped, but changes it already made to the
                // tracked organizations stay and are saved below.
                skipped.Add($"{Path.GetFileName(path)} (не удалось прочитать файл)");
            }
        }
        // One save for all files, so a skipped file does not stop the others from being stored.
        await db.SaveChangesAsync();
        // Only reports still in the Added state, which are the ones this run created, are marked
        // unchanged after the save.
        foreach (var report in _organizations.SelectMany(x => x.Report_Collection.Prepend(x.Master_DB)).Where(x => x.State == EntityState.Added))
            report.MarkedAllDataAsUnchanged();
        mainWindowVM.LoadReports();
        await ShowMessage(Title, $"Добавлено организаций: {_organizationsAdded}, отчётов: {_reportsAdded}"
            + (skipped.Count > 0 ? $"{Environment.NewLine}Пропущено: {string.Join(", ", skipped)}" : ""));
    }

    protected abstract void ImportFile(string path, List<string> skipped);

    #region Merge

    /// <summary>
    /// Организация с тем же титульным отчётом, рег. № и ОКПО, иначе новая с этим титульным отчётом.
    /// </summary>
    protected Reports Organization(Report master)
    {
        // A match needs equal master form, reg. № and OKPO; for example, the same reg. № with a
        // different OKPO makes a new organization.
        var organization = _organizations.FirstOrDefault(x => x.Master_DB.FormNum_DB == master.FormNum_DB
            && x.Master_DB.RegNoRep_DB == master.RegNoRep_DB && x.Master_DB.OkpoRep_DB == master.OkpoRep_DB);
        if (organization is not null) return organization;
        organization = new Reports { Master_DB = master };
        _organizations.Add(organization);
        // Added to the context as well, so the final save inserts it together with its reports.
        StaticConfiguration.DBModel.ReportsCollection.Add(organization);
        _organizationsAdded++;
        return organization;
    }

    /// <summary>
    /// Отчёт добавляется, если у организации нет отчёта той же формы, периода (года) и номера корректировки.
    /// </summary>
    protected void AddReport(Reports organization, Report report)
    {
        // The check also sees reports added earlier in the same run, so a report repeated across
        // files is added only once.
        if (organization.Report_Collection.Any(x => x.FormNum_DB == report.FormNum_DB && x.StartPeriod_DB == report.StartPeriod_DB
            && x.EndPeriod_DB == report.EndPeriod_DB && x.Year_DB == report.Year_DB && x.CorrectionNumber_DB == report.CorrectionNumber_DB)) return;
        report.Reports = organization;
        organization.Report_Collection.Add(report);
        _reportsAdded++;
    }

    #endregion
}
