using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Client_App.Commands.AsyncCommands.ExcelExport.Snk;
using Client_App.ViewModels;
using Client_App.ViewModels.ExcelExport.Snk;
using Client_App.Views;
using Client_App.Views.ExcelExport.Snk;
using ClosedXML.Excel;
using Models.Collections;
using Models.Collections.BuhgalterSnk;
using Models.DBRealization;
using Models.DTO;
using Spravochniki;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Client_App.Tests;

public class CheckInventoriesTests
{
    private static readonly SnkParamsDto Range = new() { OrganizationFrom = 1, OrganizationTo = 10 };

    /// <summary>
    /// The example: two serial products of one type and three countable ones of another, on one
    /// write-off from one provider; a labour-cost folder of the organization for the 1.7 report's period.
    /// </summary>
    private static (Report report, int writeoff, int shortage, int folder) Seed()
    {
        TestEnv.NewDb();
        var reps = TestEnv.AddOrganization("1.0", "11111", "12345678", TestEnv.NewReport("1.7", "01.01.2025", "31.03.2025"));
        var db = StaticConfiguration.DBModel;
        var writeoff = new TableWriteoffSnk { TableProvider = new() { Name = "ООО \"Поставщик\"", Inn = "7701", Land = "RU", Lpunkt = "Москва", Nul = "1" } };
        TableProduct Product(TableProductType type, string? serial) => new()
        {
            TableProductType = type, SerialNumber = serial, TableProductSnks = [new() { TableWriteoffSnk = writeoff }],
            MinWarrantyDate = serial is null ? DateTime.MinValue : new DateTime(2030, 1, 1)
        };
        TableProductType meter = new() { Name = "Счётчик", Gost = "Г-1" }, filter = new() { Name = "Фильтр", Gost = "Г-2" };
        var shortage = new Shortage { Mi08B11 = "11", Mi08B12 = "12", TableProducts = [Product(meter, "SN1"), Product(meter, "SN2"), Product(filter, null), Product(filter, null), Product(filter, null)] };
        var folder = new BuhSnkSprFolder { RepsId = reps.Id, StartDate = new(2025, 1, 1), EndDate = new(2025, 3, 31) };
        db.AddRange(shortage, folder);
        db.SaveChanges();
        db.Oplata84_85s.Add(new() { BuhSnkSprFolderId = folder.Id, FormNum = "1.7", OrganizationId = 5, DepartmentId = 7, MainZarplataCost = 100 });
        db.Oplata85PostuplenieForms.Add(new() { BuhSnkSprFolderId = folder.Id, FormNum = "1.7", OrganizationId = 6, TripCost = 20 });
        db.SaveChanges();
        return (reps.Report_Collection[0], writeoff.Id, shortage.Id, folder.Id);
    }

    private static async Task<string[][]> Export(Report report, int writeoff, int shortage)
    {
        var path = Path.Combine(Path.GetDirectoryName(StaticConfiguration.DBPath)!, $"check{Guid.NewGuid():N}.xlsx");
        var task = new ExcelExportCheckInventoriesAsyncCommand().ExportAsync(report, writeoff, shortage, Range, path);
        var message = await TestEnv.ReadAndClose();
        await task;
        if (!File.Exists(path)) return [[message]];
        using var workbook = new XLWorkbook(path);
        return workbook.Worksheets.Select(ws => ws.RowsUsed().Select(r => string.Join("|", r.Cells(1, 9).Select(c => c.GetString())).TrimEnd('|')).ToArray()).ToArray();
    }

    [AvaloniaFact]
    public async Task CheckInventories_FromSelectedReport_WritesShortageLinesAndCosts()
    {
        var (_, writeoff, shortage, _) = Seed();
        var vm = new MainWindowVM();
        var window = new MainWindow { DataContext = vm };
        window.Show();
        vm.Forms1Tab.SelectedReport = vm.Forms1Tab.ReportList[0];
        Dispatcher.UIThread.RunJobs();
        var button = window.GetVisualDescendants().OfType<Button>().Single(x => x.Content is TextBlock { Text: "Excel: проверка инвентаризаций" });
        Assert.Same(vm.ExcelExportCheckInventories, button.Command);

        var sheets = await Export((Report)button.CommandParameter!, writeoff, shortage);

        // Serial products: one line each with its serial number; then their type and provider;
        // the countable ones: one line with the no-number mark and their number as count.
        Assert.Equal([
            "Номер|Код изделия|Номер типа изделия|Количество|Тип изделия|Гарантия до",
            "SN1|Г-1|12|1|Счётчик|01.01.2030 00:00:00",
            "SN2|Г-1|12|1|Счётчик|01.01.2030 00:00:00",
            "SN2|Г-1|12|2|Счётчик|01.01.2030 00:00:00",
            "б/н|Г-2|12|3|Фильтр"], sheets[0]);
        Assert.Equal(["5|7||100", "6|||||20"], sheets[1].Skip(1).Order());
    }

    [AvaloniaFact]
    public async Task Costs_OnlyOfFolderWithExactPeriod_AndOrganizationsInRange()
    {
        var (report, writeoff, shortage, folder) = Seed();
        var db = StaticConfiguration.DBModel;
        var other = new BuhSnkSprFolder { RepsId = report.Reports!.Id, StartDate = new(2025, 4, 1), EndDate = new(2025, 6, 29) };
        db.BuhSnkSprFolders.Add(other);
        db.SaveChanges();
        db.Oplata84_85s.AddRange(new() { BuhSnkSprFolderId = folder, FormNum = "1.7", OrganizationId = 50, SizCost = 1 },
            new() { BuhSnkSprFolderId = other.Id, FormNum = "1.7", OrganizationId = 5, SizCost = 2 });
        db.SaveChanges();

        Assert.Equal(["5", "6"], (await Export(report, writeoff, shortage))[1].Skip(1).Select(x => x.Split('|')[0]).Order());
        var notExact = new Report { Reports = report.Reports, FormNum_DB = "1.7", StartPeriod_DB = "01.04.2025", EndPeriod_DB = "30.06.2025" };
        Assert.Single((await Export(notExact, writeoff, shortage))[1]);
    }

    [AvaloniaFact]
    public async Task UnknownShortage_IsReported_AndNothingWritten()
    {
        var (report, writeoff, shortage, _) = Seed();
        var result = Assert.Single(await Export(report, writeoff, shortage + 1));
        Assert.Contains("не найдена", Assert.Single(result));
    }

    [AvaloniaFact]
    public void Ok_KeepsDialogOpen_WhileAFieldHoldsNoWholeNumber()
    {
        var owner = new Window();
        owner.Show();
        var dialog = new CheckInventoriesWindow { DataContext = new CheckInventoriesVM() };
        var result = dialog.ShowDialog<bool>(owner);
        var boxes = dialog.GetVisualDescendants().OfType<TextBox>().ToArray();
        var ok = dialog.GetVisualDescendants().OfType<Button>().First();
        foreach (var (box, text) in new[] { (boxes[0], "abc"), (boxes[2], "") })
        {
            box.Text = text;
            ok.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();
            Assert.False(result.IsCompleted);
            Assert.True(DataValidationErrors.GetHasErrors(box));
            box.Text = "2";
        }
        ok.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(result.Result);
    }
}
