using Models.Collections;
using System.Windows.Input;

namespace Client_App.ViewModels.Forms.Forms2;

public class Form_23VM : BaseFormVM
{
    public override string FormType => "2.3";

    #region Commands

    public ICommand CopyPasName { get; } = null!;
    public ICommand OpenPas { get; } = null!;
    public ICommand SourceTransmission { get; } = null!;
    public ICommand ExcelExportSourceMovementHistory { get; } = null!;
    public ICommand CategoryCalculationFromReport { get; } = null!;

    #endregion

    public Form_23VM() : base() { }

    public Form_23VM(Report report) : base(report) { }

    public Form_23VM(in Reports reps) : base()
    {
        Report = new() { FormNum_DB = FormType, Reports = reps };
        InitializeUserControls();
        Reports = reps;
        SelectReportPopupVM = new(this);
    }
}
