/*
 * View model for form 5.7 windows with only the shared grid commands; its organization constructor
 * starts a new "5.7" report that joins the organization on first save.
 */
using Models.Collections;

namespace Client_App.ViewModels.Forms.Forms5;

public class Form_57VM : BaseFormVM
{
    public override string FormType => "5.7";

    public Form_57VM() : base() { }

    public Form_57VM(Report report) : base(report) { }

    public Form_57VM(in Reports reps) : base()
    {
        Report = new() { FormNum_DB = FormType, Reports = reps };
        InitializeUserControls();
        Reports = reps;
        SelectReportPopupVM = new(this);
    }
}
