/*
 * Removes the selected rows, then renumbers the remaining rows from 1 to n.
 */
using Client_App.ViewModels.Forms;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Удаление выделенных строк и перенумерация.
/// </summary>
public class DeleteRowsAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override Task AsyncExecute(object? parameter)
    {
        // Selected returns a new list, so removing rows does not disturb this loop.
        foreach (var row in Selected(parameter)) Rows.Remove(row);
        Renumber();
        return Task.CompletedTask;
    }
}
