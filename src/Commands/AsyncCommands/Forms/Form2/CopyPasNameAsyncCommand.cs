using Client_App.ViewModels.Forms.Forms2;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Forms.Form2;

/// <summary>
/// Копирование имени паспорта выбранного пункта хранения в буфер обмена (Ctrl+K).
/// </summary>
public class CopyPasNameAsyncCommand(Form_23VM formVM) : Form23BaseAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter)
    {
        if (await GetPasName(parameter, "Копирование имени паспорта") is not { } name) return;
        if (FormWindow?.Clipboard is { } clipboard) await clipboard.SetTextAsync(name);
    }
}
