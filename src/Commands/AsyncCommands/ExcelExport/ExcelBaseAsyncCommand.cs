using Avalonia.Platform.Storage;
using ClosedXML.Excel;
using System;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.ExcelExport;

/// <summary>
/// Основа команд выгрузки в Excel: выбор файла, запись книги, уведомление.
/// </summary>
public abstract class ExcelBaseAsyncCommand : BaseAsyncCommand
{
    /// <summary>
    /// Путь файла .xlsx, выбранный в окне сохранения; null, если выбор отменён.
    /// </summary>
    protected static async Task<string?> ChooseSavePath(string suggestedName)
    {
        if (OwnerWindow is not { } owner) return null;
        var file = await owner.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Выгрузка в Excel",
            SuggestedFileName = suggestedName,
            DefaultExtension = "xlsx",
            FileTypeChoices = [new FilePickerFileType("Excel") { Patterns = ["*.xlsx"] }]
        });
        var path = file?.TryGetLocalPath();
        return path is null || path.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? path : path + ".xlsx";
    }

    /// <summary>
    /// Запись книги в файл и уведомление пользователя.
    /// </summary>
    protected static async Task SaveAndTell(XLWorkbook workbook, string path)
    {
        workbook.SaveAs(path);
        await ShowMessage("Выгрузка в Excel", $"Выгрузка сохранена в файл{Environment.NewLine}{path}");
    }
}
