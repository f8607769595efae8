/*
 * Creates the view model of a new report for the organization selected in the tab, with the form
 * named by the command parameter, and opens it through OpenReportAsyncCommand.ShowFormWindow.
 */
using Client_App.ViewModels.Forms;
using Client_App.ViewModels.Forms.Forms1;
using Client_App.ViewModels.Forms.Forms2;
using Client_App.ViewModels.Forms.Forms5;
using Client_App.ViewModels.MainWindowTabs;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands;

/// <summary>
/// Новый отчёт формы, переданной параметром, для организации выбранной строки.
/// </summary>
public class NewReportAsyncCommand(BaseTabControlVM tabVM) : BaseAsyncCommand
{
    public override Task AsyncExecute(object? parameter)
    {
        // When no organization is selected, or its Reports is null, nothing opens.
        if (tabVM.SelectedReport?.Reports is not { } reps) return Task.CompletedTask;
        // A parameter that is not a string or is an unknown form number gives null, which
        // ShowFormWindow treats as nothing to show.
        BaseFormVM? vm = parameter as string switch
        {
            "1.7" => new Form_17VM(reps),
            "1.8" => new Form_18VM(reps),
            "2.3" => new Form_23VM(reps),
            "5.7" => new Form_57VM(reps),
            _ => null
        };
        OpenReportAsyncCommand.ShowFormWindow(vm, tabVM.MainWindowVM);
        return Task.CompletedTask;
    }
}
