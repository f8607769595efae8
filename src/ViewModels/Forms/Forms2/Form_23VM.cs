/*
 * View model for form 2.3 windows: it adds five commands to the shared grid commands of
 * BaseFormVM, each command given this view model. Whichever constructor runs, the form 2.3
 * commands are created last; only the constructors taking a report or an organization also create
 * the grid commands and the report-selection popup.
 */
using Client_App.Commands.AsyncCommands.ExcelExport;
using Client_App.Commands.AsyncCommands.Forms.Form2;
using Models.Collections;
using System.Windows.Input;

namespace Client_App.ViewModels.Forms.Forms2;

public class Form_23VM : BaseFormVM
{
    public override string FormType => "2.3";

    #region Commands

    public ICommand CopyPasName { get; private set; } = null!;
    public ICommand OpenPas { get; private set; } = null!;
    public ICommand SourceTransmission { get; private set; } = null!;
    public ICommand ExcelExportSourceMovementHistory { get; private set; } = null!;
    public ICommand CategoryCalculationFromReport { get; private set; } = null!;

    #endregion

    public Form_23VM() : base() => InitializeForm23Commands();

    public Form_23VM(Report report) : base(report) => InitializeForm23Commands();

    /// <summary>
    /// Opens a new, unsaved report of form 2.3 for the organization reps; the report is not put
    /// into the organization's collection here, which SaveReport does on first save.
    /// </summary>
    public Form_23VM(in Reports reps) : base()
    {
        Report = new() { FormNum_DB = FormType, Reports = reps };
        InitializeUserControls();
        Reports = reps;
        SelectReportPopupVM = new(this);
        InitializeForm23Commands();
    }

    /// <summary>
    /// Команды формы 2.3 (Ctrl+K, P, J, E, Y).
    /// </summary>
    private void InitializeForm23Commands()
    {
        CopyPasName = new CopyPasNameAsyncCommand(this);
        OpenPas = new OpenPasAsyncCommand(this);
        SourceTransmission = new SourceTransmissionAsyncCommand(this);
        ExcelExportSourceMovementHistory = new ExcelExportSourceMovementHistoryAsyncCommand(this);
        CategoryCalculationFromReport = new CategoryCalculationFromReportAsyncCommand(this);
    }
}
