/*
 * Pastes tab-separated clipboard text starting at the first selected row, adding empty rows at the
 * end when the text has more lines than remain.
 */
using Avalonia.Input.Platform;
using Client_App.ViewModels.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Вставка строк из буфера обмена начиная с первой выделенной; недостающие строки добавляются.
/// </summary>
public class PasteRowsAsyncCommand(BaseFormVM formVM) : BaseGridAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter)
    {
        if (Selected(parameter).FirstOrDefault() is not { } first || Owner?.Clipboard is not { } clipboard
            || await clipboard.TryGetTextAsync() is not { Length: > 0 } text) return;
        // CR characters and trailing newlines are removed, so a final line break adds no empty
        // row.
        var lines = text.Replace("\r", "").TrimEnd('\n').Split('\n');
        var index = Rows.IndexOf(first);
        // For example, with 10 rows, the first selected row at index 8 and 4 lines, 8 + 4 - 10 = 2
        // rows are added.
        if (index + lines.Length > Rows.Count) Insert(Rows.Count, index + lines.Length - Rows.Count);
        for (var i = 0; i < lines.Length; i++)
        {
            var columns = Rows[index + i].Columns;
            var values = lines[i].Split('\t');
            for (var j = 0; j < columns.Length && j < values.Length; j++) columns[j].Value = values[j];
        }
    }
}
