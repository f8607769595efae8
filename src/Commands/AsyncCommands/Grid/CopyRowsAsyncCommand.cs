using Client_App.ViewModels.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Копирование выделенных строк в буфер обмена: строка на строку, графы через табуляцию.
/// </summary>
public class CopyRowsAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter)
    {
        var rows = Selected(parameter);
        if (rows.Count == 0 || Owner?.Clipboard is not { } clipboard) return;
        await clipboard.SetTextAsync(string.Join(Environment.NewLine, rows.Select(x => string.Join("\t", x.Columns.Select(c => c.Value)))));
    }
}
