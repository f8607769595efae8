/*
 * Selects every row of the form window's "dataGrid" control; nothing happens if the window or the
 * control is missing.
 */
using Client_App.ViewModels.Forms;
using Avalonia.Controls;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Выделение всех строк таблицы.
/// </summary>
public class SelectAllAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override Task AsyncExecute(object? parameter)
    {
        FormVM.FormWindow?.FindControl<DataGrid>("dataGrid")?.SelectAll();
        return Task.CompletedTask;
    }
}
