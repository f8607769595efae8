using ClosedXML.Excel;
using Models.Collections;
using Models.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.ExcelExport;

/// <summary>
/// Выгрузка выбранного отчёта в печатную форму: лист с номером формы, организация и период,
/// номера граф как в окне формы, строки отчёта.
/// </summary>
public class ExcelExportFormPrintAsyncCommand : ExcelBaseAsyncCommand
{
    #region Layout

    /// <summary>
    /// Строки над таблицей: подпись, поле титульного отчёта (true) или отчёта, свойство отчёта.
    /// </summary>
    public static readonly (string Label, bool Master, string Property)[] Header =
    [
        ("Рег. №", true, nameof(Report.RegNoRep_DB)),
        ("ОКПО", true, nameof(Report.OkpoRep_DB)),
        ("Сокращенное наименование", true, nameof(Report.ShortName_DB)),
        ("Дата начала периода", false, nameof(Report.StartPeriod_DB)),
        ("Дата конца периода", false, nameof(Report.EndPeriod_DB)),
        ("Отчетный год", false, nameof(Report.Year_DB)),
        ("Номер корректировки", false, nameof(Report.CorrectionNumber_DB)),
        ("ФИО исполнителя", false, nameof(Report.ExecutorName_DB)),
        ("Должность", false, nameof(Report.ExecutorPosition_DB)),
        ("Телефон", false, nameof(Report.ExecutorPhone_DB)),
        ("Электронная почта", false, nameof(Report.ExecutorEmail_DB))
    ];

    /// <summary>
    /// Запись значений в строку листа, начиная с первого столбца.
    /// </summary>
    public static void WriteLine(IXLWorksheet sheet, int row, IEnumerable<object?> values)
    {
        var column = 1;
        foreach (var value in values) sheet.Cell(row, column++).Value = XLCellValue.FromObject(value);
    }

    /// <summary>
    /// Номера граф как в окне формы (1 — № п/п), затем строки отчёта с номера строки листа.
    /// </summary>
    public static void WriteRows(IXLWorksheet sheet, int row, Report report, IEnumerable<object?> lead, IEnumerable<object?> header)
    {
        WriteLine(sheet, row, header.Concat(Enumerable.Range(1, Form.New(report.FormNum_DB)!.Columns.Length + 1).Cast<object?>()));
        foreach (var form in report.Rows.OrderBy(x => x.Order))
            WriteLine(sheet, ++row, lead.Append(form.NumberInOrder_DB).Concat(form.Columns.Select(x => x.Value)));
    }

    #endregion

    public override async Task AsyncExecute(object? parameter)
    {
        if (parameter is not Report report)
        {
            await ShowMessage("Выгрузка в Excel", "Выберите отчёт");
            return;
        }
        if (await ChooseSavePath($"{report.FormNum_DB}_{report.Reports?.Master_DB.RegNoRep_DB}_печать") is { } path) await Export(report, path);
    }

    public async Task Export(Report report, string path)
    {
        using var workbook = new XLWorkbook();
        var sheet = workbook.AddWorksheet(report.FormNum_DB);
        var row = 1;
        foreach (var (label, master, property) in Header)
        {
            if (typeof(Report).GetProperty(property)!.GetValue(master ? report.Reports?.Master_DB : report) is not string { Length: > 0 } value) continue;
            WriteLine(sheet, row++, [label, value]);
        }
        WriteRows(sheet, row + 1, report, [], []);
        await SaveAndTell(workbook, path);
    }
}
