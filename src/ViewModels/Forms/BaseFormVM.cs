using Avalonia.Controls;
using Client_App.Commands.AsyncCommands.Grid;
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Collections;
using Models.DBRealization;
using Models.Forms;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Client_App.ViewModels.Forms;

/// <summary>
/// Основа view model окон форм.
/// </summary>
public abstract class BaseFormVM : ReactiveObject
{
    public abstract string FormType { get; }

    #region Report

    private Report _report = new();
    public Report Report
    {
        get => _report;
        set => this.RaiseAndSetIfChanged(ref _report, value);
    }

    public Reports Reports { get; set; } = new();

    #endregion

    #region Grid

    public ObservableCollection<Form> SelectedForms { get; set; } = new();

    private Form? _selectedForm;
    public Form? SelectedForm
    {
        get => _selectedForm;
        set => this.RaiseAndSetIfChanged(ref _selectedForm, value);
    }

    /// <summary>
    /// True while a cell of the grid is being edited.
    /// </summary>
    public bool DataGridIsEditing { get; set; }

    /// <summary>
    /// Окно формы с таблицей: владелец диалогов и буфер обмена команд таблицы.
    /// </summary>
    public Window? FormWindow { get; set; }

    #endregion

    #region Patterns

    public string OperationCodePattern => @"^.*$";

    public string DocumentVidPattern => @"^.*$";

    public string RefineOrSortRAOCodePattern => @"^.*$";

    #endregion

    #region Commands

    public ICommand SelectAll { get; protected set; } = null!;
    public ICommand AddRow { get; protected set; } = null!;
    public ICommand AddRows { get; protected set; } = null!;
    public ICommand AddRowsIn { get; protected set; } = null!;
    public ICommand DeleteRows { get; protected set; } = null!;
    public ICommand SetNumberOrder { get; protected set; } = null!;
    public ICommand DeleteDataInRows { get; protected set; } = null!;
    public ICommand CopyRows { get; protected set; } = null!;
    public ICommand PasteRows { get; protected set; } = null!;

    #endregion

    public SelectReportPopupVM SelectReportPopupVM { get; set; } = null!;

    /// <summary>
    /// View model главного окна, открывшего форму.
    /// </summary>
    public MainWindowVM? ReportWindow { get; set; }

    public bool IsDocumentOpenedFromReportWindow => ReportWindow != null;

    protected BaseFormVM() { }

    protected BaseFormVM(Report report)
    {
        Report = report;
        Reports = report.Reports ?? new();
        InitializeUserControls();
        SelectReportPopupVM = new(this);
    }

    /// <summary>
    /// Создание команд окна.
    /// </summary>
    public void InitializeUserControls()
    {
        SelectAll = new SelectAllAsyncCommand(this);
        AddRow = new AddRowAsyncCommand(this);
        AddRows = new AddRowsAsyncCommand(this);
        AddRowsIn = new AddRowsInAsyncCommand(this);
        DeleteRows = new DeleteRowsAsyncCommand(this);
        SetNumberOrder = new SetNumberOrderAsyncCommand(this);
        DeleteDataInRows = new DeleteDataInRowsAsyncCommand(this);
        CopyRows = new CopyRowsAsyncCommand(this);
        PasteRows = new PasteRowsAsyncCommand(this);
    }

    /// <summary>
    /// Сохранение отчёта: новый отчёт добавляется к организации, затем изменения пишутся в базу.
    /// </summary>
    public async Task SaveReport()
    {
        if (!Reports.Report_Collection.Contains(Report))
        {
            Reports.Report_Collection.Add(Report);
            ReportWindow?.RefreshTabs();
        }
        await StaticConfiguration.DBModel.SaveChangesAsync();
        Report.MarkedAllDataAsUnchanged();
    }

    /// <summary>
    /// Отказ от несохранённых правок при закрытии окна: отчёт и его строки в программе возвращаются
    /// к сохранённым в базе (добавленные строки убираются, удалённые возвращаются), и следующее
    /// сохранение их не запишет. Новый, ни разу не сохранённый отчёт в организацию не входит и просто отбрасывается.
    /// </summary>
    public async Task DiscardChanges()
    {
        var db = StaticConfiguration.DBModel;
        if (db.Entry(Report).State == EntityState.Detached) return;
        db.ChangeTracker.DetectChanges();
        foreach (var entry in db.ChangeTracker.Entries()
                     .Where(x => x.Entity == Report || x.Entity is Form row && (row.Report == Report || row.ReportId == Report.Id)).ToList())
        {
            if (entry.State == EntityState.Added)
            {
                Report.Rows.Remove((Form)entry.Entity);
                entry.State = EntityState.Detached;
                continue;
            }
            entry.CurrentValues.SetValues(entry.OriginalValues);
            entry.State = EntityState.Unchanged;
            ((BindableEntity)entry.Entity).NotifyWrappers();
            if (entry.Entity is Form form && !Report.Rows.Contains(form)) Report.Rows.Add(form);
        }
        await Report.SortAsync();
        Report.MarkedAllDataAsUnchanged();
        ReportWindow?.RefreshTabs();
    }
}
