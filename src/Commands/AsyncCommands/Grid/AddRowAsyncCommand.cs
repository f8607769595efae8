/*
 * Appends one empty row at the end through Insert, which also renumbers; the parameter is ignored.
 */
using Client_App.ViewModels.Forms;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Добавление строки в конец формы.
/// </summary>
public class AddRowAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override Task AsyncExecute(object? parameter)
    {
        Insert(Rows.Count, 1);
        return Task.CompletedTask;
    }
}
