/*
 * Exports one report to a one-sheet workbook for analysis. AsyncExecute shows a notice when the
 * parameter is not a report; otherwise it asks for a save path and calls Export. Export builds the
 * leading identity values and hands the rows to the print command's shared WriteRows, then saves
 * and notifies.
 */
using ClosedXML.Excel;
using Models.Collections;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.ExcelExport;

/// <summary>
/// Выгрузка выбранного отчёта для анализа: строка заголовка и по строке на строку отчёта,
/// каждая начинается с рег. № и ОКПО организации, формы и периода (года) отчёта.
/// </summary>
public class ExcelExportFormAnalysisAsyncCommand : ExcelBaseAsyncCommand
{
    public override async Task AsyncExecute(object? parameter)
    {
        if (parameter is not Report report)
        {
            await ShowMessage("Выгрузка в Excel", "Выберите отчёт");
            return;
        }
        // The suggested name is the form number, the organization's reg. № and a suffix; for
        // example, form 2.3 with reg. № 123 gives "2.3_123_анализ". A cancelled picker yields
        // null, and nothing is exported.
        if (await ChooseSavePath($"{report.FormNum_DB}_{report.Reports?.Master_DB.RegNoRep_DB}_анализ") is { } path) await Export(report, path);
    }

    public async Task Export(Report report, string path)
    {
        using var workbook = new XLWorkbook();
        var master = report.Reports?.Master_DB;
        // Forms numbered from '1' are keyed by start and end dates; other forms are keyed by year.
        // For example, "2.3" gives byYear true.
        var byYear = !report.FormNum_DB.StartsWith('1');
        object?[] lead = byYear
            ? [master?.RegNoRep_DB, master?.OkpoRep_DB, report.FormNum_DB, report.Year_DB]
            : [master?.RegNoRep_DB, master?.OkpoRep_DB, report.FormNum_DB, report.StartPeriod_DB, report.EndPeriod_DB];
        object?[] header = byYear
            ? ["Рег. №", "ОКПО", "Форма", "Отчетный год"]
            : ["Рег. №", "ОКПО", "Форма", "Дата начала периода", "Дата конца периода"];
        // Labels and then column numbers go to sheet row 1. Each report row follows below,
        // prefixed with lead.
        ExcelExportFormPrintAsyncCommand.WriteRows(workbook.AddWorksheet("Анализ"), 1, report, lead, header);
        await SaveAndTell(workbook, path);
    }
}
