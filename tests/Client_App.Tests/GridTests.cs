/*
 * Tests the data grid of the form windows for 1.7, 1.8, 2.3 and 5.7 reports. It covers column
 * binding and editing, the Ctrl shortcuts that add, insert, delete, clear and renumber rows, copy
 * and paste, the lists and patterns of code cells, and copying executor data. NewVM seeds a report
 * of the given form with its organization and builds the matching view model. Open shows it
 * through OpenReportAsyncCommand.ShowFormWindow with the pointer over the grid. Ctrl, Type and
 * AnswerCount send a shortcut, type into a cell and answer the row-count dialog. Data reduces the
 * rows to «number:first column» strings for comparison.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Client_App.Commands.AsyncCommands;
using Client_App.ViewModels;
using Client_App.ViewModels.Forms;
using Client_App.ViewModels.Forms.Forms1;
using Client_App.ViewModels.Forms.Forms2;
using Client_App.ViewModels.Forms.Forms5;
using Models.Collections;
using Models.Forms;
using Models.Forms.Form1;
using Models.Forms.Form2;
using Models.Forms.Form5;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Client_App.Tests;

public class GridTests
{
    private static (Window Window, DataGrid Grid) Open(BaseFormVM vm)
    {
        // The window gets a new MainWindowVM. Running the jobs lets the window finish its layout
        // before the grid is looked up.
        var window = OpenReportAsyncCommand.ShowFormWindow(vm, new MainWindowVM())!;
        Dispatcher.UIThread.RunJobs();
        var grid = window.FindControl<DataGrid>("dataGrid")!;
        // The pointer moves to the point (50, 120) inside the grid, translated into window
        // coordinates.
        window.MouseMove(grid.TranslatePoint(new Point(50, 120), window)!.Value);
        grid.Focus();
        return (window, grid);
    }

    private static BaseFormVM NewVM(string form, params Form[] rows)
    {
        var report = TestEnv.NewReport(form, "01.01.2025", "31.03.2025", rows);
        // The organization's form number is the report's first digit followed by «.0», such as
        // «1.0» for 1.7 or «5.0» for 5.7.
        TestEnv.AddOrganization(form[0] + ".0", "11111", "12345678", report);
        // Any form string other than 1.7, 1.8 and 2.3 gets a Form_57VM.
        return form switch
        {
            "1.7" => new Form_17VM(report),
            "1.8" => new Form_18VM(report),
            "2.3" => new Form_23VM(report),
            _ => new Form_57VM(report)
        };
    }

    /// <summary>
    /// Ctrl+key with the pointer over the grid, as the keyboard sends it.
    /// </summary>
    private static void Ctrl(Window window, Key key)
    {
        // Unlike Form23Tests.Press, this sends the full sequence: Ctrl down, letter down, letter
        // up, Ctrl up.
        window.KeyPressQwerty(PhysicalKey.ControlLeft, RawInputModifiers.Control);
        // The PhysicalKey is parsed from the Key's name. This works for letter keys such as T,
        // whose names are the same in both enums.
        window.KeyPressQwerty(Enum.Parse<PhysicalKey>(key.ToString()), RawInputModifiers.Control);
        window.KeyReleaseQwerty(Enum.Parse<PhysicalKey>(key.ToString()), RawInputModifiers.Control);
        window.KeyReleaseQwerty(PhysicalKey.ControlLeft, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();
    }

    private static void Type(Window window, DataGrid grid, int row, int column, string text)
    {
        // The row and column are chosen before focusing, so the typed text lands in that cell, and
        // Enter then commits the edit.
        grid.SelectedIndex = row;
        grid.CurrentColumn = grid.Columns[column];
        grid.Focus();
        window.KeyTextInput(text);
        window.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();
    }

    private static async Task AnswerCount(string count)
    {
        // This waits for the visible dialog titled «Добавление строк», types the count into its
        // only TextBox, presses its first button, and waits until the dialog hides.
        var dialog = await TestEnv.WaitFor(() => TestEnv.Opened.LastOrDefault(x => x.IsVisible && x.Title == "Добавление строк"));
        dialog.GetLogicalDescendants().OfType<TextBox>().Single().Text = count;
        dialog.GetLogicalDescendants().OfType<Button>().First().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        await TestEnv.WaitFor(() => dialog.IsVisible ? null : dialog);
    }

    private static string[] Data(BaseFormVM vm) => vm.Report.Rows.Select(x => $"{x.NumberInOrder_DB}:{x.Columns[0].Value}").ToArray();

    [AvaloniaFact]
    public void EveryColumnShowsAndEditsItsField_InAllFourWindows()
    {
        // Each pair gives a form and the grid's column count, which includes the number column.
        // The row's own columns are therefore one fewer.
        foreach (var (form, count) in new[] { ("1.7", 33), ("1.8", 29), ("2.3", 10), ("5.7", 8) })
        {
            TestEnv.NewDb();
            var vm = NewVM(form, form switch { "1.7" => new Form17(), "1.8" => new Form18(), "2.3" => new Form23(), _ => new Form57() });
            var row = vm.Report.Rows[0];
            row.NumberInOrder_DB = 1;
            // Column i gets the text i + 2, so grid column j, after the number column showing 1,
            // shows j + 1. For 5.7 with 8 grid columns the cells read 1 to 8, and some header must
            // show 8.
            for (var i = 0; i < row.Columns.Length; i++) row.Columns[i].Value = $"{i + 2}";
            var (window, grid) = Open(vm);

            Assert.Equal(count, grid.Columns.Count);
            Assert.Contains(grid.GetVisualDescendants().OfType<DataGridColumnHeader>(), x => x.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == count.ToString()));
            // Every column must give a TextBlock outside edit mode; the cast throws otherwise.
            Assert.Equal(row.Columns.Select(x => x.Value).Prepend("1"), grid.Columns.Select(x => ((TextBlock)x.GetCellContent(row)!).Text));

            // Typing into the last column and pressing Enter must write through to the row's last
            // field and leave the view model out of edit mode.
            Type(window, grid, 0, count - 1, "набрано");
            Assert.Equal("набрано", row.Columns[^1].Value);
            Assert.False(vm.DataGridIsEditing);
        }
    }

    [AvaloniaFact]
    public async Task Shortcuts_InsertAtFirstSelected_DeleteRenumbers_ClearKeepsNumber()
    {
        TestEnv.NewDb();
        var vm = NewVM("1.8", new Form18 { NumberInOrder_DB = 1, OperationCode_DB = "a" }, new Form18 { NumberInOrder_DB = 2, OperationCode_DB = "b" },
            new Form18 { NumberInOrder_DB = 3, OperationCode_DB = "c" });
        var (window, grid) = Open(vm);

        // Ctrl+T adds an empty row at the end as № 4.
        Ctrl(window, Key.T);
        Assert.Equal(["1:a", "2:b", "3:c", "4:"], Data(vm));

        grid.SelectedItems.Add(vm.Report.Rows[2]);
        grid.SelectedItems.Add(vm.Report.Rows[1]);
        Assert.Equal(2, vm.SelectedForms.Count);
        Ctrl(window, Key.I);
        await AnswerCount("2");
        Assert.Equal(["1:a", "2:", "3:", "4:b", "5:c", "6:"], Data(vm));

        grid.SelectedItems.Clear();
        grid.SelectedItems.Add(vm.Report.Rows[1]);
        grid.SelectedItems.Add(vm.Report.Rows[2]);
        // Deleting the two empty rows renumbers the rest, so b and c return to 2 and 3.
        Ctrl(window, Key.D);
        Assert.Equal(["1:a", "2:b", "3:c", "4:"], Data(vm));

        grid.SelectedItem = vm.Report.Rows[1];
        // Ctrl+U empties the selected row's fields but keeps its number 2.
        Ctrl(window, Key.U);
        Assert.Equal(["1:a", "2:", "3:c", "4:"], Data(vm));

        // Ctrl+N with count 2 adds two rows at the end. Row 1's number is then set to 9, and
        // Ctrl+O renumbers all six rows back to 1 through 6.
        Ctrl(window, Key.N);
        await AnswerCount("2");
        vm.Report.Rows[0].NumberInOrder.Value = 9;
        Ctrl(window, Key.O);
        Assert.Equal(["1:a", "2:", "3:c", "4:", "5:", "6:"], Data(vm));

        // Ctrl+A selects all six rows in the view model.
        Ctrl(window, Key.A);
        Assert.Equal(6, vm.SelectedForms.Count);
    }

    [AvaloniaFact]
    public void CopyPaste_PastingPastLastRowAddsRows_AndCtrlKClearsIn57()
    {
        TestEnv.NewDb();
        var vm = NewVM("2.3", new Form23 { NumberInOrder_DB = 1, StoragePlaceName_DB = "a", DocumentName_DB = "d" },
            new Form23 { NumberInOrder_DB = 2, StoragePlaceName_DB = "b" });
        var (window, grid) = Open(vm);

        // Both rows are copied. Pasting from row 2 overwrites b with a and writes b past the end,
        // which adds row 3.
        Ctrl(window, Key.A);
        Ctrl(window, Key.C);
        grid.SelectedItem = vm.Report.Rows[1];
        Ctrl(window, Key.V);
        Assert.Equal(["1:a", "2:a", "3:b"], Data(vm));
        // Every field comes along with the row, here the first row's document name «d».
        Assert.Equal("d", ((Form23)vm.Report.Rows[1]).DocumentName_DB);

        TestEnv.NewDb();
        var vm57 = NewVM("5.7", new Form57 { NumberInOrder_DB = 1, RegNo_DB = "r", Note_DB = "n" });
        (window, grid) = Open(vm57);
        grid.SelectedIndex = 0;
        // In 5.7, Ctrl+K clears the selected row: the number is kept and fields such as Note
        // become null. In 2.3 the same key copies a passport name instead.
        Ctrl(window, Key.K);
        Assert.Equal(["1:"], Data(vm57));
        Assert.Null(((Form57)vm57.Report.Rows[0]).Note_DB);
    }

    [AvaloniaFact]
    public void CodeCells_OfferWindowLists_AndRefuseValuesFailingThePattern()
    {
        foreach (var form in new[] { "1.7", "1.8" })
        {
            TestEnv.NewDb();
            var vm = NewVM(form, form == "1.7" ? new Form17 { NumberInOrder_DB = 1, OperationCode_DB = "10" } : new Form18 { NumberInOrder_DB = 1, OperationCode_DB = "10" });
            var (window, grid) = Open(vm);
            var row = vm.Report.Rows[0];
            // Maps a field name to its grid column: its position among the row's properties of the
            // column type, plus one for the number column in front.
            int Column(string name) => row.GetType().GetProperties().Where(x => x.PropertyType == row.Columns[0].GetType()).Select(x => x.Name).ToList().IndexOf(name) + 1;

            grid.SelectedIndex = 0;
            grid.CurrentColumn = grid.Columns[Column("OperationCode")];
            // Editing the operation code cell shows a ComboBox of codes. «10» is offered in both
            // windows, «49» only in 1.7.
            grid.BeginEdit();
            var box = (ComboBox)grid.CurrentColumn.GetCellContent(row)!;
            Assert.Contains(box.Items, x => x?.ToString() == "10");
            Assert.Equal(form == "1.7", box.Items.Any(x => x?.ToString() == "49"));
            grid.CancelEdit();

            // Values that fail a cell's pattern are refused and the old value stays: «1a» leaves
            // «10», and «16» and «123» leave their fields null.
            Type(window, grid, 0, Column("OperationCode"), "1a");
            Type(window, grid, 0, Column("DocumentVid"), "16");
            Type(window, grid, 0, Column("RefineOrSortRAOCode"), "123");
            Assert.Equal(["10", null, null], new[] { "OperationCode", "DocumentVid", "RefineOrSortRAOCode" }.Select(x => row.Columns[Column(x) - 1].Value));

            // Values that fit the pattern, including «-» for RefineOrSortRAOCode, are stored as
            // typed.
            Type(window, grid, 0, Column("OperationCode"), "15");
            Type(window, grid, 0, Column("DocumentVid"), "19");
            Type(window, grid, 0, Column("RefineOrSortRAOCode"), "-");
            Assert.Equal(["15", "19", "-"], new[] { "OperationCode", "DocumentVid", "RefineOrSortRAOCode" }.Select(x => row.Columns[Column(x) - 1].Value));
        }
    }

    [AvaloniaFact]
    public void CopyExecutorData_FromLatestOtherReport_NothingWithoutOne()
    {
        TestEnv.NewDb();
        // Besides the report being edited, the organization has four reports. The latest 1.7
        // report ends 31.03.2025 and an older one ends 31.12.2024. A third has an end that is not
        // a date. A 1.8 report ends later still.
        var reps = TestEnv.AddOrganization("1.0", "11111", "12345678",
            new Report { FormNum_DB = "1.7", EndPeriod_DB = "31.03.2025", ExecutorName_DB = "Петров", ExecutorEmail_DB = "p@x" },
            new Report { FormNum_DB = "1.7", EndPeriod_DB = "31.12.2024", ExecutorName_DB = "Иванов", ExecutorPhone_DB = "1" },
            new Report { FormNum_DB = "1.7", EndPeriod_DB = "не дата", ExecutorName_DB = "Сидоров" },
            new Report { FormNum_DB = "1.8", EndPeriod_DB = "30.06.2025", ExecutorName_DB = "Другая форма" });
        // The view model is made from the organization, and the report it edits is read back from
        // the window's DataContext.
        var (window, _) = Open(new Form_17VM(reps));
        window.GetLogicalDescendants().OfType<Button>().Single(x => x.Content is "Скопировать данные исполнителя").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        var report = ((BaseFormVM)window.DataContext!).Report;
        // All four fields come from Петров's report ending 31.03.2025. Phone stays null even
        // though the older report has one, so fields are not merged across reports. The later 1.8
        // report and the undated one are passed over.
        Assert.Equal(["Петров", null, null, "p@x"], new[] { report.ExecutorName_DB, report.ExecutorPosition_DB, report.ExecutorPhone_DB, report.ExecutorEmail_DB });
        // The copied name also shows in one of the window's text boxes.
        Assert.Equal("Петров", window.GetLogicalDescendants().OfType<TextBox>().First(x => x.Text == "Петров").Text);

        TestEnv.NewDb();
        // A lone 2.3 report has no other report to copy from, so the button leaves its own name
        // «Свой» unchanged.
        var vm = NewVM("2.3");
        vm.Report.ExecutorName.Value = "Свой";
        (window, _) = Open(vm);
        window.GetLogicalDescendants().OfType<Button>().Single(x => x.Content is "Скопировать данные исполнителя").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal("Свой", vm.Report.ExecutorName_DB);
    }
}
