/*
 * Tests what happens when a Form_17 report window is closed: whether a question is asked, which
 * answer saves, and what saving does to the rows. OpenReport builds a database with one
 * organization holding a first-quarter 2025 report of form 1.7 and a second 1.7 report with two
 * rows. It opens that second report through the main window and returns the main view model, the
 * form window and its view model. Answers go through TestEnv.Answer and messages are read with
 * ReadAndClose. Saved data is checked through a separate DBModel, so it reflects the database
 * rather than the objects in memory.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Client_App.ViewModels;
using Client_App.ViewModels.Forms.Forms1;
using Client_App.Views;
using Client_App.Views.Forms.Forms1;
using Microsoft.EntityFrameworkCore;
using Models.Collections;
using Models.DBRealization;
using Models.Forms.Form1;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Client_App.Tests;

public class ClosingTests
{
    /// <summary>
    /// The organization has a 1.7 report 01.01–31.03.2025; the opened one has the given period and two rows.
    /// </summary>
    private static (MainWindowVM, Form_17, Form_17VM) OpenReport(string start, string end)
    {
        var path = TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678",
            TestEnv.NewReport("1.7", "01.01.2025", "31.03.2025"),
            TestEnv.NewReport("1.7", start, end,
                new Form17 { NumberInOrder_DB = 1, OperationCode_DB = "10" },
                new Form17 { NumberInOrder_DB = 2, OperationCode_DB = "11" }));
        var mainVM = new MainWindowVM();
        new MainWindow { DataContext = mainVM }.Show();
        mainVM.Forms1Tab.SelectedReport = mainVM.Forms1Tab.ReportList.Last();
        mainVM.Forms1Tab.OpenReport.Execute(null);
        var window = TestEnv.LastOpened<Form_17>();
        return (mainVM, window, (Form_17VM)window.DataContext!);
    }

    /// <summary>
    /// A new DBModel is opened on the database file, so the rows come from what was saved rather
    /// than from the context the window edits.
    /// </summary>
    private static Report SavedReport(int id) =>
        new DBModel(StaticConfiguration.DBPath).ReportCollection.Include(x => x.Rows).Single(x => x.Id == id);

    /// <summary>
    /// WaitFor repeats until its function gives a non-null value, which here is the window once it
    /// is no longer visible.
    /// </summary>
    private static async Task WaitClosed(Window window) => await TestEnv.WaitFor(() => window.IsVisible ? null : window);

    [AvaloniaFact]
    public async Task Yes_WarnsOverlap_RemovesEmptyRow_SavesRenumbered()
    {
        var (mainVM, window, vm) = OpenReport("01.03.2025", "30.06.2025");
        // An empty row is inserted as № 2, and the former № 2 becomes № 3 with code «12». Saving
        // must drop the empty row and renumber, giving (1, «10») and (2, «12»).
        vm.Report.Rows.Insert(1, new Form17 { NumberInOrder_DB = 2 });
        vm.Report.Rows[2].NumberInOrder.Value = 3;
        vm.Report.Rows[2].Columns[0].Value = "12";

        window.Close();
        // «Да» saves. The overlap message is read first and the empty-rows message second.
        await TestEnv.Answer("Да");
        Assert.Contains("пересекающийся с введённым периодом 01.03.2025-30.06.2025", await TestEnv.ReadAndClose());
        Assert.Contains("присутствуют пустые строчки", await TestEnv.ReadAndClose());
        await WaitClosed(window);

        var saved = SavedReport(vm.Report.Id);
        Assert.Equal([(1, "10"), (2, "12")], saved.Rows.Cast<Form17>().OrderBy(x => x.NumberInOrder_DB).Select(x => (x.NumberInOrder_DB, x.OperationCode_DB)));
        // After saving, every row of the report in the main view model's collection is Unchanged,
        // so nothing is left pending.
        Assert.All(mainVM.Reports.Collection.GetById(vm.Report.Id)!.Rows, x => Assert.Equal(EntityState.Unchanged, x.State));
    }

    [AvaloniaFact]
    public async Task TouchingPeriod_SavesWithoutOverlapNotice()
    {
        // The period begins on 31.03.2025, the last day of the first-quarter report, and this
        // shared day is not treated as an overlap, so no message follows the save.
        var (_, window, vm) = OpenReport("31.03.2025", "30.06.2025");
        vm.Report.Rows[0].Columns[0].Value = "12";

        window.Close();
        await TestEnv.Answer("Да");
        await WaitClosed(window);

        Assert.Null(TestEnv.OpenDialog());
        Assert.Equal("12", SavedReport(vm.Report.Id).Rows.Cast<Form17>().Single(x => x.NumberInOrder_DB == 1).OperationCode_DB);
    }

    [AvaloniaFact]
    public async Task UnchangedCloses_CancelStays_NoClosesUnsaved()
    {
        var (mainVM, window, vm) = OpenReport("01.04.2025", "30.06.2025");
        // Only the executor name and the end of the period change. Closing then asks nothing, and
        // the window hides at once.
        vm.Report.ExecutorName.Value = "Иванов";
        vm.Report.EndPeriod.Value = "31.05.2025";
        window.Close();
        Dispatcher.UIThread.RunJobs();
        Assert.False(window.IsVisible);
        Assert.Null(TestEnv.OpenDialog());
        // The report's line in «Формы 1» shows the stored end of the period at once.
        var shown = TestEnv.LastOpened<MainWindow>().GetVisualDescendants().OfType<TextBlock>().Select(x => x.Text).ToList();
        Assert.Contains("30.06.2025", shown);
        Assert.DoesNotContain("31.05.2025", shown);

        // The same report is opened again, and the new window and view model replace the closed
        // ones.
        mainVM.Forms1Tab.OpenReport.Execute(null);
        window = TestEnv.LastOpened<Form_17>();
        vm = (Form_17VM)window.DataContext!;
        // Three kinds of row change are made: an edited code, a removed row and an added № 3. All
        // of them must be lost on «Нет».
        vm.Report.Rows[0].Columns[0].Value = "12";
        vm.Report.Rows.RemoveAt(1);
        vm.Report.Rows.Add(new Form17 { NumberInOrder_DB = 3 });
        window.Close();
        // «Отмена» leaves the window open, and the second Close asks again.
        await TestEnv.Answer("Отмена");
        Assert.True(window.IsVisible);

        window.Close();
        await TestEnv.Answer("Нет");
        await WaitClosed(window);

        // A later save of another report writes none of the declined edits; reopened, the report is as stored.
        await new Form_17VM(vm.Reports.Report_Collection.First(x => x != vm.Report)).SaveReport();
        mainVM.Forms1Tab.OpenReport.Execute(null);
        var reopened = ((Form_17VM)TestEnv.LastOpened<Form_17>().DataContext!).Report;
        foreach (var report in new[] { SavedReport(vm.Report.Id), reopened })
        {
            Assert.Equal([(1, "10"), (2, "11")], report.Rows.Cast<Form17>().OrderBy(x => x.NumberInOrder_DB).Select(x => (x.NumberInOrder_DB, x.OperationCode_DB)));
            // ExecutorName_DB is null in both, so the name typed in the first part was never
            // stored either.
            Assert.Null(report.ExecutorName_DB);
        }
    }
}
