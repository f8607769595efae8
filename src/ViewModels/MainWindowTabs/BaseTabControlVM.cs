/*
 * Backs one tab of the main window: it lists the reports of each organization whose master report
 * has this tab's form number and offers commands to open a report or create one of the forms
 * allowed here. Refresh rebuilds the list from MainWindowVM.Reports and keeps the selected report
 * if it is still listed.
 */
using Client_App.Commands.AsyncCommands;
using Models.Collections;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Client_App.ViewModels.MainWindowTabs;

/// <summary>
/// Вкладка главного окна: отчёты организаций одного титульного отчёта (1.0, 2.0, 4.0, 5.0).
/// </summary>
public abstract class BaseTabControlVM : ReactiveObject
{
    public MainWindowVM MainWindowVM { get; }

    public string MasterFormNum { get; }

    /// <summary>
    /// Одна строка на отчёт.
    /// </summary>
    public ObservableCollection<Report> ReportList { get; } = new();

    private Report? _selectedReport;
    public Report? SelectedReport
    {
        get => _selectedReport;
        set => this.RaiseAndSetIfChanged(ref _selectedReport, value);
    }

    /// <summary>
    /// Формы, отчёт по которым можно создать на этой вкладке.
    /// </summary>
    public string[] NewFormNums => MasterFormNum switch
    {
        "1.0" => ["1.7", "1.8"],
        "2.0" => ["2.3"],
        "5.0" => ["5.7"],
        _ => []
    };

    public ICommand OpenReport { get; }

    public ICommand NewReport { get; }

    protected BaseTabControlVM(MainWindowVM mainWindowVM, string masterFormNum)
    {
        MainWindowVM = mainWindowVM;
        MasterFormNum = masterFormNum;
        OpenReport = new OpenReportAsyncCommand(this);
        NewReport = new NewReportAsyncCommand(this);
    }

    public void Refresh()
    {
        // Kept so the same report can be selected again once the list is rebuilt.
        var selected = SelectedReport;
        ReportList.Clear();
        // Reports are sorted by the registration number in their organization's master report,
        // then by form number; every report must have Reports set, since the sort dereferences it.
        foreach (var report in MainWindowVM.Reports.Collection
                     .Where(x => x.Master_DB.FormNum_DB == MasterFormNum)
                     .SelectMany(x => x.Report_Collection)
                     .OrderBy(x => x.Reports!.Master_DB.RegNoRep_DB).ThenBy(x => x.FormNum_DB))
        {
            ReportList.Add(report);
        }
        // If that report is gone after the rebuild, the selection becomes null instead of pointing
        // at a report no longer shown.
        SelectedReport = ReportList.Contains(selected!) ? selected : null;
    }
}

/// <summary>
/// Adds nothing to the base; MainWindowVM also uses it for the 4.0 tab.
/// </summary>
public class Forms1TabControlVM(MainWindowVM mainWindowVM, string masterFormNum) : BaseTabControlVM(mainWindowVM, masterFormNum);

public class Forms2TabControlVM(MainWindowVM mainWindowVM, string masterFormNum) : BaseTabControlVM(mainWindowVM, masterFormNum);
