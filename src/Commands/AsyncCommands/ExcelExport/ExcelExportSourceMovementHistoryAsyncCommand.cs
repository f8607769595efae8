using Client_App.Commands.AsyncCommands.Forms.Form2;
using Client_App.ViewModels.Forms.Forms2;
using ClosedXML.Excel;
using Models.Forms.Form2;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.ExcelExport;

/// <summary>
/// Выгрузка в Excel истории движения источника (Ctrl+E): строки всех отчётов организации
/// по той же форме с кодом пункта хранения выбранных строк, от старых отчётов к новым.
/// </summary>
public class ExcelExportSourceMovementHistoryAsyncCommand(Form_23VM formVM) : ExcelBaseAsyncCommand
{
    public override async Task AsyncExecute(object? parameter)
    {
        var rows = Form23BaseAsyncCommand.Rows(parameter);
        if (rows.Count == 0) return;
        if (await ChooseSavePath($"История движения {rows[0].StoragePlaceCode_DB}") is not { } path) return;
        await Export(rows, path);
    }

    /// <summary>
    /// Запись книги истории движения в файл path.
    /// </summary>
    public async Task Export(List<Form23> selected, string path)
    {
        var codes = selected.Select(x => x.StoragePlaceCode_DB).Where(x => !string.IsNullOrWhiteSpace(x)).ToHashSet();
        var report = formVM.Report;
        var lines = formVM.Reports.Report_Collection.Append(report).Distinct()
            .Where(x => x.FormNum_DB == report.FormNum_DB)
            .OrderBy(Form23BaseAsyncCommand.Key)
            .SelectMany(rep => rep.Rows.OfType<Form23>()
                .Where(x => codes.Contains(x.StoragePlaceCode_DB))
                .OrderBy(x => x.NumberInOrder_DB)
                .Select(x => (rep, x)));

        using var workbook = new XLWorkbook();
        var sheet = workbook.AddWorksheet("История движения");
        // Заголовок: год (период) отчёта, затем номера граф, как в окне формы.
        sheet.Cell(1, 1).Value = "Год (период)";
        for (var i = 1; i <= 10; i++) sheet.Cell(1, i + 1).Value = i;
        var line = 2;
        foreach (var (rep, row) in lines)
        {
            sheet.Cell(line, 1).Value = Form23BaseAsyncCommand.Period(rep);
            sheet.Cell(line, 2).Value = row.NumberInOrder_DB;
            var columns = row.Columns;
            for (var i = 0; i < columns.Length; i++) sheet.Cell(line, i + 3).Value = columns[i].Value ?? "";
            line++;
        }
        await SaveAndTell(workbook, path);
    }
}
