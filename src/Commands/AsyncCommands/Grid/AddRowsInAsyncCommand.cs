using Client_App.ViewModels.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Вставка заданного количества строк на место первой выделенной, остальные сдвигаются вниз.
/// </summary>
public class AddRowsInAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter)
    {
        if (Selected(parameter).FirstOrDefault() is not { } first) return;
        var count = await AskCount();
        Insert(Rows.IndexOf(first), count);
    }
}
