using Client_App.ViewModels.Forms.Forms2;
using Models.DBRealization;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Forms.Form2;

/// <summary>
/// Открытие паспорта выбранного пункта хранения программой по умолчанию (Ctrl+P).
/// Файл с именем паспорта и любым расширением ищется в папке паспортов.
/// </summary>
public class OpenPasAsyncCommand(Form_23VM formVM) : Form23BaseAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter)
    {
        const string title = "Открытие паспорта";
        if (await GetPasName(parameter, title) is not { } name) return;
        var folder = StaticConfiguration.PasFolderPath;
        var file = Directory.Exists(folder)
            ? Directory.EnumerateFiles(folder).FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == name || Path.GetFileName(x) == name)
            : null;
        if (file is null)
        {
            await ShowMessage(title, $"Паспорт «{name}» не найден в папке{Environment.NewLine}{folder}");
            return;
        }
        // В Linux файл открывает xdg-open из PATH (сам файл не запускается, даже исполняемый).
        Process.Start(OperatingSystem.IsLinux() ? new ProcessStartInfo("xdg-open", [file]) : new ProcessStartInfo(file) { UseShellExecute = true })?.Dispose();
    }
}
