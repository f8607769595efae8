/*
 * Headless tests of startup, report windows and the row model. Startup lists seeded reports on the
 * tab of their form family, and opening or creating a report shows that form's window with a view
 * model linked back to the main one. Most tests seed a fresh database through TestEnv before
 * building MainWindowVM. The last two work on model objects alone: a bound value wrapper, and row
 * filtering, sorting and removal.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Client_App.ViewModels;
using Client_App.ViewModels.Forms.Forms1;
using Client_App.Views;
using Client_App.Views.Forms.Forms1;
using Models.Collections;
using Models.DBRealization;
using Models.Forms.Form1;
using System.IO;
using System.Linq;
using Xunit;

namespace Client_App.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void Start_CreatesDatabase_AndListsReportsPerTab()
    {
        var path = TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678",
            TestEnv.NewReport("1.7", "01.10.2024", "31.12.2024"),
            TestEnv.NewReport("1.8", "01.01.2025", "31.03.2025"));
        TestEnv.AddOrganization("2.0", "22222", "87654321", new Report { FormNum_DB = "2.3", Year_DB = "2024" });

        var vm = new MainWindowVM();
        var window = new MainWindow { DataContext = vm };
        window.Show();

        Assert.True(File.Exists(path));
        // Four tabs in this order; the 2.0 organization's 2.3 goes to Forms 2, and Forms 4 stays
        // empty.
        Assert.Equal(["Формы 1", "Формы 2", "Формы 4", "Формы 5"], window.FindControl<TabControl>("Tabs")!.Items.Cast<TabItem>().Select(x => (string)x.Header!));
        Assert.Equal(["1.7", "1.8"], vm.Forms1Tab.ReportList.Select(x => x.FormNum_DB));
        Assert.Equal(["2.3"], vm.Forms2Tab.ReportList.Select(x => x.FormNum_DB));
        Assert.Empty(vm.Forms4Tab.ReportList);
        // A listed report reaches its organization through Reports, whose master report carries
        // the reg. no.
        Assert.Equal("11111", vm.Forms1Tab.ReportList[0].Reports!.Master_DB.RegNoRep.Value);
    }

    [AvaloniaFact]
    public void OpenReport_ShowsWindowOfItsForm_WithMainWindowVM()
    {
        TestEnv.NewDb();
        TestEnv.AddOrganization("1.0", "11111", "12345678", TestEnv.NewReport("1.8", "01.01.2025", "31.03.2025", new Form18 { NumberInOrder_DB = 1 }));
        var vm = new MainWindowVM();
        var window = new MainWindow { DataContext = vm };
        window.Show();

        vm.Forms1Tab.SelectedReport = vm.Forms1Tab.ReportList[0];
        vm.Forms1Tab.OpenReport.Execute(null);
        // Running the dispatcher jobs lets the window that the command opened appear before it is
        // looked up.
        Dispatcher.UIThread.RunJobs();

        var opened = TestEnv.LastOpened<Form_18>();
        var formVM = Assert.IsType<Form_18VM>(opened.DataContext);
        Assert.Same(vm.Forms1Tab.ReportList[0], formVM.Report);
        Assert.Same(vm, formVM.ReportWindow);
    }

    [AvaloniaFact]
    public void NewReport_StartsWhereLatestDatedReportEnded()
    {
        TestEnv.NewDb();
        // The 1.7 reports end on 31.12.2024, 31.03.2025 and a non-date, and the 1.8 ends on
        // 30.06.2025. A new 1.7 is expected to start at 31.03.2025, the latest 1.7 end that reads
        // as a date, so the later 1.8 and the unreadable end do not count.
        TestEnv.AddOrganization("1.0", "11111", "12345678",
            TestEnv.NewReport("1.7", "01.01.2025", "31.03.2025"),
            TestEnv.NewReport("1.7", "01.10.2024", "31.12.2024"),
            TestEnv.NewReport("1.7", "01.04.2025", "не дата"),
            TestEnv.NewReport("1.8", "01.04.2025", "30.06.2025"));
        var vm = new MainWindowVM();
        var window = new MainWindow { DataContext = vm };
        window.Show();

        vm.Forms1Tab.SelectedReport = vm.Forms1Tab.ReportList.First(x => x.FormNum_DB == "1.8");
        // The parameter is the form number to create. The selected 1.8 only picks the
        // organization, whose Reports object the new form's view model must share.
        vm.Forms1Tab.NewReport.Execute("1.7");
        Dispatcher.UIThread.RunJobs();

        var formVM = Assert.IsType<Form_17VM>(TestEnv.LastOpened<Form_17>().DataContext);
        Assert.Equal("31.03.2025", formVM.Report.StartPeriod.Value);
        Assert.Same(vm.Forms1Tab.SelectedReport!.Reports, formVM.Reports);
    }

    [AvaloniaFact]
    public void Wrapper_BoundControlShowsNumberChangedBehindIt()
    {
        var row = new Form17 { NumberInOrder_DB = 3 };
        var text = new TextBlock { DataContext = row, [!TextBlock.TextProperty] = new Avalonia.Data.Binding("NumberInOrder.Value") };
        new Window { Content = text }.Show();
        Assert.Equal("3", text.Text);

        // The stored value is changed and the wrapper then raises a change notification, after
        // which the bound text must show the new number.
        row.NumberInOrder_DB = 2;
        row.NumberInOrder.OnPropertyChanged("RemoveEmptyForms");
        Dispatcher.UIThread.RunJobs();

        Assert.Equal("2", text.Text);
    }

    [AvaloniaFact]
    public async System.Threading.Tasks.Task Rows_ToListOfType_Remove_SortByNumber()
    {
        var first = new Form17 { NumberInOrder_DB = 1 };
        var report = TestEnv.NewReport("1.7", null, null, new Form17 { NumberInOrder_DB = 3 }, first, new Form17 { NumberInOrder_DB = 2 });

        // The indexer filters rows by form number, and ToList<T> keeps only rows of type T, so
        // both Form18 and "1.8" give empty lists.
        Assert.Equal(3, report["1.7"].ToList<Form17>().Count);
        Assert.Empty(report["1.7"].ToList<Form18>());
        Assert.Empty(report["1.8"].ToList());

        // Sorting sets Order from the row numbers 3, 1, 2 to give 1, 2, 3. Removing the first row
        // leaves Orders 2 and 3, with no renumbering.
        await report.SortAsync();
        Assert.Equal([1L, 2, 3], report.Rows.GetEnumerable().Select(x => x.Order));

        report.Rows.Remove(first);
        Assert.Equal([2L, 3], report.Rows.GetEnumerable().Select(x => x.Order));
    }

}
