using Models.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Client_App.ViewModels.Forms;

/// <summary>
/// Выбор другого отчёта той же формы организации.
/// </summary>
public class SelectReportPopupVM(BaseFormVM formVM)
{
    public IEnumerable<Report> Reports =>
        formVM.Reports.Report_Collection.Where(x => x.FormNum_DB == formVM.FormType && x != formVM.Report);
}
