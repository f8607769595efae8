/*
 * Backs the main window: it loads every organization with its master report, reports and their
 * rows from the database into Reports, then has each of the four tabs rebuild its list from that
 * collection. Import commands are given this view model, while the export commands are created
 * without it. Form windows also call RefreshTabs after a new report is first saved or changes are
 * discarded.
 */
using Client_App.Commands.AsyncCommands.ExcelExport;
using Client_App.Commands.AsyncCommands.ExcelExport.Snk;
using Client_App.Commands.AsyncCommands.Import;
using Client_App.ViewModels.MainWindowTabs;
using Microsoft.EntityFrameworkCore;
using Models.Collections;
using Models.DBRealization;
using ReactiveUI;
using System.Linq;
using System.Windows.Input;

namespace Client_App.ViewModels;

/// <summary>
/// View model главного окна: организации базы и вкладки форм.
/// </summary>
public class MainWindowVM : ReactiveObject
{
    public OrganizationsStorage Reports { get; } = new();

    #region Tabs

    public Forms1TabControlVM Forms1Tab { get; }
    public Forms2TabControlVM Forms2Tab { get; }
    public Forms1TabControlVM Forms4Tab { get; }
    public Forms2TabControlVM Forms5Tab { get; }

    #endregion

    #region Commands

    public ICommand ImportRaodb { get; }
    public ICommand ImportExcel { get; }
    public ICommand ExcelExportFormAnalysis { get; }
    public ICommand ExcelExportFormPrint { get; }
    public ICommand ExcelExportCheckInventories { get; }

    #endregion

    public MainWindowVM()
    {
        // Tabs are created before LoadReports, which calls RefreshTabs and needs them. The 4.0 tab
        // reuses the 1.x tab type and the 5.0 tab the 2.x type.
        Forms1Tab = new(this, "1.0");
        Forms2Tab = new(this, "2.0");
        Forms4Tab = new(this, "4.0");
        Forms5Tab = new(this, "5.0");
        ImportRaodb = new ImportRaodbAsyncCommand(this);
        ImportExcel = new ImportExcelAsyncCommand(this);
        ExcelExportFormAnalysis = new ExcelExportFormAnalysisAsyncCommand();
        ExcelExportFormPrint = new ExcelExportFormPrintAsyncCommand();
        ExcelExportCheckInventories = new ExcelExportCheckInventoriesAsyncCommand();
        LoadReports();
    }

    /// <summary>
    /// Загрузка организаций, их отчётов и строк из базы и обновление вкладок.
    /// </summary>
    public void LoadReports()
    {
        // The query runs to a list before the collection is cleared, so a failing query leaves the
        // previous organizations in place.
        var organizations = StaticConfiguration.DBModel.ReportsCollection
            .Include(x => x.Master_DB)
            .Include(x => x.Report_Collection).ThenInclude(x => x.Rows)
            .ToList();
        Reports.Collection.Clear();
        foreach (var organization in organizations) Reports.Collection.Add(organization);
        RefreshTabs();
    }

    public void RefreshTabs()
    {
        Forms1Tab.Refresh();
        Forms2Tab.Refresh();
        Forms4Tab.Refresh();
        Forms5Tab.Refresh();
    }
}
