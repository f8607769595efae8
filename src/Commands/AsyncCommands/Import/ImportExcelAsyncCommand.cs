/*
 * Reads each worksheet of a .xlsx workbook as one report whose form number is the sheet name, and
 * passes it to the base import through AddReport. The organization comes from Organization, given
 * a title report built from the same sheet. The sheet's top block of label/value pairs ends at the
 * first empty cell in column A, and the row table starts two rows below that cell.
 */
using Client_App.Commands.AsyncCommands.ExcelExport;
using Client_App.ViewModels;
using ClosedXML.Excel;
using Models.Collections;
using Models.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Client_App.Commands.AsyncCommands.Import;

/// <summary>
/// Импорт отчётов из книг Excel в виде печатной формы: каждый лист — отчёт формы, названной листом.
/// </summary>
public class ImportExcelAsyncCommand(MainWindowVM mainWindowVM) : ImportBaseAsyncCommand(mainWindowVM)
{
    protected override string Title => "Импорт Excel";

    protected override string[] Patterns => ["*.xlsx"];

    protected override void ImportFile(string path, List<string> skipped)
    {
        using var workbook = new XLWorkbook(path);
        foreach (var sheet in workbook.Worksheets)
        {
            // Form.New serves only as a lookup here: a sheet whose name is not a known form is
            // listed as skipped and is not read.
            if (Form.New(sheet.Name) is null)
            {
                skipped.Add($"лист «{sheet.Name}» (нет такой формы)");
                continue;
            }
            // The title report's form is the first character of the sheet name plus ".0", so sheet
            // "1.7" gives "1.0".
            var master = new Report { FormNum_DB = $"{sheet.Name[0]}.0" };
            var report = new Report { FormNum_DB = sheet.Name };
            var r = 1;
            for (; !sheet.Cell(r, 1).IsEmpty(); r++)
            {
                // Each known label in column A sets, by reflection, the named property on either
                // the title report or the form report, using the text of column B; labels that are
                // not in Header are ignored.
                foreach (var (label, isMaster, property) in ExcelExportFormPrintAsyncCommand.Header.Where(x => x.Label == sheet.Cell(r, 1).GetString()))
                    typeof(Report).GetProperty(property)!.SetValue(isMaster ? master : report, sheet.Cell(r, 2).GetString());
            }
            // With header rows 1 to 5, r is 6 after the first loop, so table rows are read from
            // row 8 through the sheet's last used row.
            for (r += 2; r <= sheet.LastRowUsed()!.RowNumber(); r++)
            {
                var row = Form.New(sheet.Name)!;
                row.NumberInOrder_DB = sheet.Cell(r, 1).GetValue<int>();
                var columns = row.Columns;
                // Column c of the row maps to sheet column c + 2, starting at B; each value goes
                // through BindText, so an empty cell becomes null.
                for (var c = 0; c < columns.Length; c++) columns[c].Value = sheet.Cell(r, c + 2).GetString();
                report.Rows.Add(row);
            }
            AddReport(Organization(master), report);
        }
    }
}
