/*
 * Sets every column value of the selected rows to null and keeps the rows and their numbers; the
 * work is synchronous and a completed task is returned.
 */
using Client_App.ViewModels.Forms;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Очистка данных выделенных строк, номер п/п остаётся.
/// </summary>
public class DeleteDataInRowsAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override Task AsyncExecute(object? parameter)
    {
        foreach (var row in Selected(parameter))
        {
            foreach (var column in row.Columns)
            {
                // Cells that are already null are not written again.
                if (column.Value != null) column.Value = null;
            }
        }
        return Task.CompletedTask;
    }
}
