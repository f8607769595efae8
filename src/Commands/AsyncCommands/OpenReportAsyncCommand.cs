/*
 * Opens a report in the window of its form. The command maps the report's form number to a form
 * view model. ShowFormWindow, which NewReportAsyncCommand also uses, maps that view model to its
 * window and shows the window owned by the desktop main window when one exists.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Client_App.ViewModels;
using Client_App.ViewModels.Forms;
using Client_App.ViewModels.Forms.Forms1;
using Client_App.ViewModels.Forms.Forms2;
using Client_App.ViewModels.Forms.Forms5;
using Client_App.ViewModels.MainWindowTabs;
using Client_App.Views.Forms.Forms1;
using Client_App.Views.Forms.Forms2;
using Client_App.Views.Forms.Forms5;
using Models.Collections;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands;

/// <summary>
/// Открытие выбранного отчёта в окне его формы.
/// </summary>
public class OpenReportAsyncCommand(BaseTabControlVM tabVM) : BaseAsyncCommand
{
    public override Task AsyncExecute(object? parameter)
    {
        // A Report passed as the parameter takes precedence over the tab's selection; any other
        // parameter falls back to the selection.
        if ((parameter as Report ?? tabVM.SelectedReport) is not { } report) return Task.CompletedTask;
        // The cast on one arm gives the switch the common type BaseFormVM; any form number other
        // than the four listed gives null and no window.
        var vm = report.FormNum_DB switch
        {
            "1.7" => new Form_17VM(report),
            "1.8" => new Form_18VM(report),
            "2.3" => new Form_23VM(report),
            "5.7" => (BaseFormVM)new Form_57VM(report),
            _ => null
        };
        ShowFormWindow(vm, tabVM.MainWindowVM);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Окно формы по её view model, над главным окном.
    /// </summary>
    public static Window? ShowFormWindow(BaseFormVM? vm, MainWindowVM mainWindowVM)
    {
        if (vm is null) return null;
        // The view model receives the main window's view model before its window is built.
        vm.ReportWindow = mainWindowVM;
        // Any view model that is not one of the first three types is cast to Form_57VM, so a new
        // form needs an arm here as well as in the switches that create view models.
        Window window = vm switch
        {
            Form_17VM vm17 => new Form_17(vm17),
            Form_18VM vm18 => new Form_18(vm18),
            Form_23VM vm23 => new Form_23(vm23),
            _ => new Form_57((Form_57VM)vm)
        };
        // In a classic desktop lifetime with a main window, the form opens as a window owned by
        // it; otherwise it opens on its own.
        if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow is { } owner)
            window.Show(owner);
        else
            window.Show();
        return window;
    }
}
