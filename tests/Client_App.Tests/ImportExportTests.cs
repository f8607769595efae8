/*
 * Headless UI tests that run the program's import and export commands against a fresh database.
 * Each test seeds organizations and reports through TestEnv, shows the main window on its view
 * model, and starts a command as a task. It then reads and closes the message box the command
 * shows, and only after that awaits the task. Results are checked in the tab report lists, in a
 * separate database context, or in the written workbook, which is read back cell by cell through
 * Line.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Client_App.Commands.AsyncCommands.ExcelExport;
using Client_App.Commands.AsyncCommands.Import;
using Client_App.ViewModels;
using Client_App.Views;
using ClosedXML.Excel;
using Models.Collections;
using Models.DBRealization;
using Models.Forms.Form1;
using Models.Forms.Form2;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Client_App.Tests;

public class ImportExportTests
{
    /// <summary>
    /// Tests seed the database before calling this, so the report lists the view model loads
    /// already hold the seeded reports.
    /// </summary>
    private static MainWindowVM Start()
    {
        var vm = new MainWindowVM();
        new MainWindow { DataContext = vm }.Show();
        return vm;
    }

    /// <summary>
    /// A 2.3 report with two rows. The first fills the storage name and code, and the second only
    /// the volume, so empty cells can be checked after an import or export.
    /// </summary>
    private static Report Report23() => new()
    {
        FormNum_DB = "2.3", Year_DB = "2024", ExecutorName_DB = "Иванов",
        Rows = { new Form23 { NumberInOrder_DB = 1, StoragePlaceName_DB = "Хранилище А", CodeRAO_DB = "01111111111" }, new Form23 { NumberInOrder_DB = 2, Volume_DB = "12" } }
    };

    [AvaloniaFact]
    public async Task ImportRaodb_MergesOrganizationsReportsAndRows_OnceOnly()
    {
        // The file made first is the import source. The second NewDb call sets CLIENT_APP_DB
        // again, so local becomes the program's own database. Organization 11111 exists in both
        // with a 1.7 of the same period, so only its 1.8 and organization 22222 are new.
        var other = TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678",
            TestEnv.NewReport("1.7", "01.01.2025", "31.03.2025"),
            TestEnv.NewReport("1.8", "01.01.2025", "31.03.2025", new Form18 { NumberInOrder_DB = 1, IndividualNumberZHRO_DB = "ЖРО-1" }));
        TestEnv.AddOrganization("2.0", "22222", "87654321", Report23());
        var local = TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678", TestEnv.NewReport("1.7", "01.01.2025", "31.03.2025"));
        var vm = Start();
        var import = (ImportRaodbAsyncCommand)vm.ImportRaodb;

        var task = import.Import([other]);
        // One new organization (22222) and two new reports (1.8 and 2.3); the 1.7 already present
        // is not counted.
        Assert.Contains("организаций: 1, отчётов: 2", await TestEnv.ReadAndClose());
        await task;
        Assert.Equal(["1.7", "1.8"], vm.Forms1Tab.ReportList.Select(x => x.FormNum_DB));
        Assert.Equal("ЖРО-1", vm.Forms1Tab.ReportList[1].Rows.ToList<Form18>().Single().IndividualNumberZHRO_DB);
        // Rows are compared in Order, and the second 2.3 row has no storage name, so it must come
        // back as null.
        Assert.Equal(["Хранилище А", null], vm.Forms2Tab.ReportList.Single().Rows.ToList<Form23>().OrderBy(x => x.Order).Select(x => x.StoragePlaceName_DB));

        // A second import of the same file must find everything present and add nothing.
        task = import.Import([other]);
        Assert.Contains("организаций: 0, отчётов: 0", await TestEnv.ReadAndClose());
        await task;
        // A context of its own reads what was stored: two organizations, three reports linked
        // through ReportsId (1.7, 1.8, 2.3), and three rows (one 1.8 row and two 2.3 rows), so
        // nothing was duplicated.
        using var check = new DBModel(local);
        Assert.Equal(2, check.ReportsCollection.Count());
        Assert.Equal(3, check.ReportCollection.Count(x => x.ReportsId != null));
        Assert.Equal(3, check.Forms.Count());
    }

    [AvaloniaFact]
    public async Task ImportRaodb_FileThatIsNoDatabase_ChangesNothing()
    {
        TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678", TestEnv.NewReport("1.7", "01.01.2025", "31.03.2025"));
        var vm = Start();
        var folder = Path.GetDirectoryName(StaticConfiguration.DBPath)!;
        // The bad files go in the per-test folder that NewDb created next to the database. One
        // holds plain text and the other is zero bytes long; the import must name both, add
        // nothing, and leave both files unchanged.
        var text = Path.Combine(folder, "text.RAODB");
        var empty = Path.Combine(folder, "empty.RAODB");
        File.WriteAllText(text, "не база");
        File.WriteAllText(empty, "");

        var task = ((ImportRaodbAsyncCommand)vm.ImportRaodb).Import([text, empty]);
        var message = await TestEnv.ReadAndClose();
        await task;

        Assert.Contains("организаций: 0, отчётов: 0", message);
        Assert.Contains("text.RAODB", message);
        Assert.Contains("empty.RAODB", message);
        Assert.Equal("не база", File.ReadAllText(text));
        Assert.Equal(0, new FileInfo(empty).Length);
        Assert.Single(vm.Forms1Tab.ReportList);
    }

    [AvaloniaFact]
    public async Task ExportAnalysis_OneLinePerRow_LedByOrganizationAndPeriod()
    {
        TestEnv.NewDb();
        // Rows are added with numbers 2 then 1. The sheet is expected to list number 1 first.
        TestEnv.AddOrganization("1.0", "11111", "12345678", TestEnv.NewReport("1.8", "01.01.2025", "31.03.2025",
            new Form18 { NumberInOrder_DB = 2, OperationCode_DB = "11" }, new Form18 { NumberInOrder_DB = 1, OperationCode_DB = "10" }));
        TestEnv.AddOrganization("2.0", "22222", "87654321", Report23());
        var vm = Start();
        var path = Path.Combine(Path.GetDirectoryName(StaticConfiguration.DBPath)!, "analysis.xlsx");
        var export = (ExcelExportFormAnalysisAsyncCommand)vm.ExcelExportFormAnalysis;

        var task = export.Export(vm.Forms1Tab.ReportList[0], path);
        await TestEnv.ReadAndClose();
        await task;
        var sheet = new XLWorkbook(path).Worksheet(1);
        // The header holds reg. no., OKPO, form and the two period dates, then the form's column
        // numbers.
        Assert.Equal(["Рег. №", "ОКПО", "Форма", "Дата начала периода", "Дата конца периода", "1", "2"], Line(sheet, 1).Take(7));
        Assert.Equal(["11111", "12345678", "1.8", "01.01.2025", "31.03.2025", "1", "10"], Line(sheet, 2).Take(7));
        Assert.Equal(["2", "11"], Line(sheet, 3).Skip(5).Take(2));
        // The last used row is 3: one header row plus one line per report row.
        Assert.Equal(3, sheet.LastRowUsed()!.RowNumber());

        // The same path is reused; reading it again must give the 2.3 data.
        task = export.Export(vm.Forms2Tab.ReportList[0], path);
        await TestEnv.ReadAndClose();
        await task;
        var sheet23 = new XLWorkbook(path).Worksheet(1);
        // Form 2.3 has a year instead of a period, so 2024 fills column 4, and the row number and
        // storage name follow from column 5.
        Assert.Equal(["22222", "87654321", "2.3", "2024", "1", "Хранилище А"], Line(sheet23, 2).Take(6));
    }

    [AvaloniaFact]
    public async Task ExportPrint_SheetOfTheForm_OrganizationPeriodColumnNumbersRows()
    {
        TestEnv.NewDb();
        TestEnv.AddOrganization("2.0", "22222", "87654321", Report23());
        var vm = Start();
        var path = Path.Combine(Path.GetDirectoryName(StaticConfiguration.DBPath)!, "print.xlsx");

        var task = ((ExcelExportFormPrintAsyncCommand)vm.ExcelExportFormPrint).Export(vm.Forms2Tab.ReportList[0], path);
        await TestEnv.ReadAndClose();
        await task;

        // The print sheet is named after the form number. Organization and year come first, the
        // column numbers are in row 6, and data starts in row 7.
        var sheet = new XLWorkbook(path).Worksheet("2.3");
        Assert.Equal(["Рег. №", "22222"], Line(sheet, 1).Take(2));
        Assert.Equal(["ОКПО", "87654321"], Line(sheet, 2).Take(2));
        Assert.Equal(["Отчетный год", "2024"], Line(sheet, 3).Take(2));
        // Line reads up to the sheet's last used column, so exactly ten numbers means nothing lies
        // wider.
        Assert.Equal(Enumerable.Range(1, 10).Select(x => x.ToString()), Line(sheet, 6));
        Assert.Equal(["1", "Хранилище А", "", "", "01111111111"], Line(sheet, 7).Take(5));
    }

    [AvaloniaFact]
    public async Task ImportExcel_PrintExportIntoEmptyDatabase_GivesSameReport_SkipsUnknownSheet()
    {
        TestEnv.NewDb();
        TestEnv.AddOrganization("2.0", "22222", "87654321", Report23());
        var vm = Start();
        var original = vm.Forms2Tab.ReportList[0];
        var path = Path.Combine(Path.GetDirectoryName(StaticConfiguration.DBPath)!, "print.xlsx");
        var task = ((ExcelExportFormPrintAsyncCommand)vm.ExcelExportFormPrint).Export(original, path);
        await TestEnv.ReadAndClose();
        await task;
        using (var workbook = new XLWorkbook(path))
        {
            // An extra sheet with a form name that the import is expected to skip and name in its
            // message.
            workbook.AddWorksheet("4.1");
            workbook.Save();
        }

        // A new empty database, with a new window over it, receives the workbook.
        TestEnv.NewDb();
        vm = Start();
        task = ((ImportExcelAsyncCommand)vm.ImportExcel).Import([path]);
        var message = await TestEnv.ReadAndClose();
        await task;

        Assert.Contains("организаций: 1, отчётов: 1", message);
        Assert.Contains("4.1", message);
        var report = vm.Forms2Tab.ReportList.Single();
        Assert.Equal(("22222", "87654321", "2024", "Иванов"), (report.Reports!.Master_DB.RegNoRep_DB, report.Reports.Master_DB.OkpoRep_DB, report.Year_DB, report.ExecutorName_DB));
        // Each row is reduced to its number plus all column values joined by "|" and compared in
        // Order, so every cell must survive the round trip.
        Assert.Equal(original.Rows.OrderBy(x => x.Order).Select(x => string.Join("|", x.Columns.Select(c => c.Value).Prepend(x.NumberInOrder_DB.ToString()))),
            report.Rows.OrderBy(x => x.Order).Select(x => string.Join("|", x.Columns.Select(c => c.Value).Prepend(x.NumberInOrder_DB.ToString()))));
    }

    [AvaloniaFact]
    public async Task Export_NoReportSelected_WritesNothing()
    {
        TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678", TestEnv.NewReport("1.8", "01.01.2025", "31.03.2025"));
        var vm = Start();
        var window = TestEnv.LastOpened<MainWindow>();
        // With no report selected, each export button must show the select-report message, and no
        // .xlsx may appear in the folder.
        vm.Forms1Tab.SelectedReport = null;

        foreach (var name in new[] { "Excel: анализ", "Excel: печатная форма" })
        {
            // Buttons are found by their caption and pressed by raising a routed Click event.
            window.GetVisualDescendants().OfType<Button>().First(x => (string?)x.Content == name).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Contains("Выберите отчёт", await TestEnv.ReadAndClose());
        }
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(StaticConfiguration.DBPath)!, "*.xlsx"));
    }

    /// <summary>
    /// Cells run from column 1 to the sheet's last used column and are read as strings. Blank cells
    /// therefore give "", and every row of one sheet has the same length.
    /// </summary>
    private static string[] Line(IXLWorksheet sheet, int row) =>
        sheet.Row(row).Cells(1, sheet.LastColumnUsed()!.ColumnNumber()).Select(x => x.GetString()).ToArray();
}
