using Client_App.ViewModels.Forms;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Перенумерация строк 1..n в порядке таблицы.
/// </summary>
public class SetNumberOrderAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override Task AsyncExecute(object? parameter)
    {
        Renumber();
        return Task.CompletedTask;
    }
}
