/*
 * Tests the Ctrl shortcuts of the Form_23 window for 2.3 reports: copying a storage place's
 * passport name, opening its passport file, moving a row into the next year's report, writing the
 * storage place's history to Excel, and summing the selected rows by category. Open seeds an
 * organization with a 2025 report and a 2024 report holding the given rows, shows the 2024 report
 * and selects its first row. Press then sends the shortcut. Results are read from the clipboard,
 * from messages closed through ReadAndClose, from the database through a separate DBModel, and
 * from a written workbook.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Media;
using Avalonia.Threading;
using Client_App.Commands.AsyncCommands.ExcelExport;
using Client_App.ViewModels;
using Client_App.ViewModels.Forms.Forms2;
using Client_App.Views.Forms.Forms2;
using ClosedXML.Excel;
using Models.Collections;
using Models.DBRealization;
using Models.Forms.Form2;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Client_App.Tests;

public class Form23Tests
{
    /// <summary>
    /// Only the category test overrides the RAO code, volume and mass; every other row takes these
    /// defaults.
    /// </summary>
    static Form23 Row(int n, string? code, string? name, string rao = "12000000000", string volume = "1", string mass = "2") =>
        new() { NumberInOrder_DB = n, StoragePlaceCode_DB = code, StoragePlaceName_DB = name, CodeRAO_DB = rao, Volume_DB = volume, Mass_DB = mass };

    /// <summary>
    /// An organization with 2.3 reports for 2025 (one row of ПХ-1) and 2024 (the given rows),
    /// the 2024 one in a Form_23 window with its first row selected.
    /// </summary>
    static (Form_23, Form_23VM) Open(params Form23[] rows)
    {
        TestEnv.NewDb();
        TestEnv.AddOrganization("2.0", "22222", "12345678",
            new Report { FormNum_DB = "2.3", Year_DB = "2025", Rows = { Row(1, "ПХ-1", "Хранилище") } }, new Report { FormNum_DB = "2.3", Year_DB = "2024" });
        // The organization is read back through a MainWindowVM. Report_Collection[1] is the 2024
        // report, the one that receives the rows, and Report_Collection[0] is the 2025 one used as
        // the next year.
        var reps = new MainWindowVM().Reports.Collection.Single();
        foreach (var row in rows) reps.Report_Collection[1].Rows.Add(row);
        StaticConfiguration.DBModel.SaveChanges();
        return Show(reps.Report_Collection[1]);
    }

    static (Form_23, Form_23VM) Show(Report report)
    {
        var vm = new Form_23VM(report);
        var window = new Form_23(vm);
        window.Show();
        // Each window starts with the first row selected, since the shortcuts act on the
        // selection.
        Select(vm, 0);
        return (window, vm);
    }

    static void Select(Form_23VM vm, params int[] rows)
    {
        // SelectedForms gets the rows in the order given, and SelectedForm gets the first of them.
        vm.SelectedForms = new(rows.Select(x => vm.Report.Rows[x]));
        vm.SelectedForm = vm.SelectedForms[0];
    }

    /// <summary>
    /// Ctrl down and the letter up with the pointer over the grid, as Form_23 expects
    /// (a background makes the grid's whole area take the pointer, with or without columns).
    /// </summary>
    static void Press(Form_23 window, Key key)
    {
        var grid = window.FindControl<DataGrid>("dataGrid")!;
        grid.Background = Brushes.White;
        grid.Focus();
        window.MouseMove(grid.TranslatePoint(new Point(grid.Bounds.Width / 2, grid.Bounds.Height / 2), window)!.Value);
        window.KeyPress(Key.LeftCtrl, RawInputModifiers.Control, PhysicalKey.ControlLeft, null);
        window.KeyRelease(key, RawInputModifiers.Control, PhysicalKey.None, null);
        // Running the jobs lets the command started by the key finish its UI work before the
        // caller reads the result.
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// A C typed alone does not turn a later Ctrl+T into a copy; Ctrl let go off the grid does not
    /// make a plain T over it add a row.
    /// </summary>
    [AvaloniaFact]
    public void KeysLetGo_CountNoMore()
    {
        var (window, vm) = Open(Row(1, "ПХ-1", "А"));
        var grid = window.FindControl<DataGrid>("dataGrid")!;
        grid.Focus();
        // A plain C is pressed and released with no modifier. The Ctrl+T that follows must still
        // add a row, giving 2 rows, rather than copy.
        window.KeyPress(Key.C, RawInputModifiers.None, PhysicalKey.C, "c");
        window.KeyRelease(Key.C, RawInputModifiers.None, PhysicalKey.C, "c");
        Press(window, Key.T);
        Assert.Equal(2, vm.Report.Rows.Count);

        // Ctrl is let go with the pointer at (1, 1), off the grid, and then a plain T is typed
        // over the grid. The row count must stay at 2.
        window.MouseMove(new Point(1, 1));
        window.KeyRelease(Key.LeftCtrl, RawInputModifiers.None, PhysicalKey.ControlLeft, null);
        window.MouseMove(grid.TranslatePoint(new Point(grid.Bounds.Width / 2, grid.Bounds.Height / 2), window)!.Value);
        window.KeyPress(Key.T, RawInputModifiers.None, PhysicalKey.T, "t");
        window.KeyRelease(Key.T, RawInputModifiers.None, PhysicalKey.T, "t");
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(2, vm.Report.Rows.Count);
    }

    [AvaloniaFact]
    public async Task CtrlK_CopiesPassportName_OrNamesTheEmptyField()
    {
        // Row 2 has no code, and row 3 has a name of a single space. Both count as unfilled.
        var (window, vm) = Open(Row(1, "ПХ-1", "Хранилище"), Row(2, null, "Склад"), Row(3, "ПХ-3", " "));
        Press(window, Key.K);
        // The copied name joins the organization's 12345678, the storage place code and the
        // storage place name with «#».
        Assert.Equal("12345678#ПХ-1#Хранилище", await window.Clipboard!.TryGetTextAsync());

        Select(vm, 1);
        Press(window, Key.K);
        Assert.Contains("Не заполнено: код пункта хранения.", await TestEnv.ReadAndClose());
        Select(vm, 2);
        Press(window, Key.K);
        Assert.Contains("Не заполнено: наименование пункта хранения.", await TestEnv.ReadAndClose());
        // The clipboard still holds the first copy, so the failed presses put nothing there.
        Assert.Equal("12345678#ПХ-1#Хранилище", await window.Clipboard!.TryGetTextAsync());
    }

    [AvaloniaFact]
    public async Task CtrlP_OpensPassportThroughXdgOpen_OrSaysThereIsNone()
    {
        var (window, _) = Open(Row(1, "ПХ-1", "Хранилище"));
        Press(window, Key.P);
        // The file looked for uses the same «#»-joined name. With no such file under
        // PasFolderPath, only a message is shown.
        Assert.Contains("Паспорт «12345678#ПХ-1#Хранилище» не найден", await TestEnv.ReadAndClose());

        var file = Path.Combine(StaticConfiguration.PasFolderPath, "12345678#ПХ-1#Хранилище.pdf");
        Directory.CreateDirectory(StaticConfiguration.PasFolderPath);
        // An empty PDF with that name is enough for it to be found.
        File.WriteAllText(file, "");
        var log = file + ".log";
        // The loop walks up from the test's base directory to the first folder that holds
        // stubs/xdg-open.
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "stubs", "xdg-open"))) root = root.Parent!;
        // That stubs folder is put first in PATH, joined with «:», so a call of xdg-open reaches
        // the script there. XDG_OPEN_LOG names the log the assertion below reads.
        Environment.SetEnvironmentVariable("PATH", Path.Combine(root.FullName, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
        Press(window, Key.P);
        // The log is polled until it exists, and it must hold the opened file's path and a
        // newline.
        Assert.Equal(file + "\n", await TestEnv.WaitFor(() => File.Exists(log) ? File.ReadAllText(log) : null));
    }

    [AvaloniaFact]
    public async Task CtrlJ_CopiesRowIntoNextYearsReport_OrSaysThereIsNone()
    {
        var (window, vm) = Open(Row(1, "ПХ-1", "Хранилище"), Row(2, "ПХ-2", "Склад"));
        // This in-memory change to row 1's name must not reach the database when row 2 is moved.
        vm.Report.Rows.OfType<Form23>().First().StoragePlaceName.Value = "не сохранять";
        Select(vm, 1);
        Press(window, Key.J);
        // The 2025 report had one row, so the moved row becomes № 2 there.
        Assert.Contains("перенесена в отчёт по форме 2.3 за 2025 под № 2", await TestEnv.ReadAndClose());
        var next = vm.Reports.Report_Collection[0];
        using (var db = new DBModel(StaticConfiguration.DBPath))
        {
            // A separate DBModel shows the 2025 report holding ПХ-1 as № 1 and the moved ПХ-2 as №
            // 2.
            Assert.Equal([(1, "ПХ-1"), (2, "ПХ-2")], db.Forms.OfType<Form23>().Where(x => x.ReportId == next.Id)
                .OrderBy(x => x.NumberInOrder_DB).AsEnumerable().Select(x => (x.NumberInOrder_DB, x.StoragePlaceCode_DB)));
            // Row 1 of 2024 still reads «Хранилище» in the database, so only the moved row was
            // saved.
            Assert.Equal("Хранилище", db.Forms.OfType<Form23>().Single(x => x.ReportId == vm.Report.Id && x.NumberInOrder_DB == 1).StoragePlaceName_DB);
        }

        var (nextWindow, _) = Show(next);
        // There is no 2.3 report after 2025, so a message is shown and the row count stays at 2
        // both in memory and in the database.
        Press(nextWindow, Key.J);
        Assert.Contains("нет отчёта по форме 2.3, следующего за 2025", await TestEnv.ReadAndClose());
        Assert.Equal(2, next.Rows.Count);
        using var check = new DBModel(StaticConfiguration.DBPath);
        Assert.Equal(2, check.Forms.Count(x => x.ReportId == next.Id));
    }

    [AvaloniaFact]
    public async Task CtrlE_WritesRowsOfTheStoragePlace_OldestFirst()
    {
        var (window, vm) = Open(Row(1, "ПХ-2", "Склад"), Row(2, "ПХ-1", "Хранилище"));
        // Index 1 is the ПХ-1 row, whose code the 2025 report's row shares, so the history has one
        // line for each year.
        Select(vm, 1);
        Press(window, Key.E);

        var path = Path.Combine(Path.GetDirectoryName(StaticConfiguration.DBPath)!, "history.xlsx");
        // Export is called directly with a path. The message it shows is closed before the task is
        // awaited.
        var export = ((ExcelExportSourceMovementHistoryAsyncCommand)vm.ExcelExportSourceMovementHistory).Export([(Form23)vm.Report.Rows[1]], path);
        await TestEnv.ReadAndClose();
        await export;
        using var workbook = new XLWorkbook(path);
        var sheet = workbook.Worksheet(1);
        // Rows 2 to 4 are read in columns 1, 2 and 4, and the first seven values are kept.
        // Expected are 2024, № 2, ПХ-1, then 2025, № 1, ПХ-1, then an empty first cell in row 4.
        // So the older year comes first and no third line follows.
        Assert.Equal(["2024", "2", "ПХ-1", "2025", "1", "ПХ-1", ""], new[] { 2, 3, 4 }
            .SelectMany(x => new[] { sheet.Cell(x, 1), sheet.Cell(x, 2), sheet.Cell(x, 4) }).Take(7).Select(x => x.GetFormattedString()));
    }

    [AvaloniaFact]
    public async Task CtrlY_ShowsCategoriesOfSelectedRows_AndNamesRowsWithout()
    {
        // Rows 1 and 2 have volumes «1,5» and «0.5», which add up to 2, and masses 2 and 1, which
        // add up to 3. Both decimal separators are therefore read. Rows 3 and 6 keep volume 1 and
        // mass 2 and fall into one category each.
        var (window, vm) = Open(Row(1, "ПХ-1", "А", "11000000000", "1,5", "2"), Row(2, "ПХ-1", "А", "11000000001", "0.5", "1"),
            Row(3, "ПХ-1", "А", "10000000000"), Row(4, "ПХ-1", "А", "19000000000"), Row(5, "ПХ-1", "А", "123"), Row(6, "ПХ-1", "А", "13000000000"));
        Select(vm, 0, 1, 2, 3, 4, 5);
        Press(window, Key.Y);
        var text = await TestEnv.ReadAndClose();
        Assert.Contains("НАО (низкоактивные): строк 2, объём 2 куб. м, масса 3 т", text);
        Assert.Contains("ОНАО (очень низкоактивные): строк 1, объём 1 куб. м, масса 2 т", text);
        Assert.Contains("ВАО (высокоактивные): строк 1", text);
        // ОНАО is listed before НАО. The search for «НАО (низко» does not match inside «ОНАО
        // (очень».
        Assert.True(text.IndexOf("ОНАО") < text.IndexOf("НАО (низко"));
        // Rows 4 and 5 are named by number with their codes instead of being counted.
        Assert.Contains("Строка № 4: код РАО «19000000000» не даёт категории", text);
        Assert.Contains("Строка № 5: код РАО «123» не даёт категории", text);
    }
}
