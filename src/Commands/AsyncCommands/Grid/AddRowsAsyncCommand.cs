using Client_App.ViewModels.Forms;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Добавление в конец формы заданного количества строк.
/// </summary>
public class AddRowsAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter) => Insert(Rows.Count, await AskCount());
}
