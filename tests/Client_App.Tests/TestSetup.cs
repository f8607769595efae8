using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Client_App;
using Client_App.Tests;
using Models.Collections;
using Models.DBRealization;
using Models.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

[assembly: AvaloniaTestApplication(typeof(TestAppBuilder))]

namespace Client_App.Tests;

public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp()
    {
        Program.SetCulture();
        TestEnv.NewDb();
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .AfterSetup(_ => Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => TestEnv.Opened.Add(window)));
    }
}

/// <summary>
/// A fresh database file for each test, and helpers to answer the program's dialogs.
/// </summary>
public static class TestEnv
{
    /// <summary>
    /// Every window the program opened, the newest last.
    /// </summary>
    public static List<Window> Opened { get; } = new();

    public static string NewDb()
    {
        var folder = Path.Combine(Path.GetTempPath(), "client_app_tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, "Local.RAODB");
        Environment.SetEnvironmentVariable("CLIENT_APP_DB", path);
        Environment.SetEnvironmentVariable("CLIENT_APP_PASSPORTS", Path.Combine(folder, "Passports"));
        return path;
    }

    /// <summary>
    /// An organization with its master report and the given reports, saved to the program's database
    /// through a context of its own, so the program loads them as stored.
    /// </summary>
    public static Reports AddOrganization(string master, string regNo, string okpo, params Report[] reports)
    {
        var reps = new Reports { Master_DB = new Report { FormNum_DB = master, RegNoRep_DB = regNo, OkpoRep_DB = okpo } };
        foreach (var report in reports) reps.Report_Collection.Add(report);
        using var db = new DBModel(StaticConfiguration.DBPath);
        db.ReportsCollection.Add(reps);
        db.SaveChanges();
        return reps;
    }

    public static Report NewReport(string formNum, string? start, string? end, params Form[] rows)
    {
        var report = new Report { FormNum_DB = formNum, StartPeriod_DB = start, EndPeriod_DB = end };
        foreach (var row in rows) report.Rows.Add(row);
        return report;
    }

    public static T LastOpened<T>() where T : Window
    {
        Dispatcher.UIThread.RunJobs();
        return Opened.OfType<T>().Last(x => x.IsVisible);
    }

    /// <summary>
    /// Waits for a message box and presses its button with that text.
    /// </summary>
    public static async Task Answer(string button)
    {
        var dialog = await WaitFor(OpenDialog);
        var target = dialog.GetLogicalDescendants().OfType<Button>().First(x => (string?)x.Content == button);
        target.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Waits for a message box and returns its text, closing it with its first button.
    /// </summary>
    public static async Task<string> ReadAndClose()
    {
        var dialog = await WaitFor(OpenDialog);
        var text = string.Join("\n", dialog.GetLogicalDescendants().OfType<TextBlock>().Select(x => x.Text));
        dialog.GetLogicalDescendants().OfType<Button>().First().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
        return text;
    }

    public static Window? OpenDialog() => Opened.LastOrDefault(x => x.IsVisible && x.GetType().Namespace == "MessageBox.Avalonia.Views");

    public static async Task<T> WaitFor<T>(Func<T?> probe) where T : class
    {
        for (var i = 0; i < 1000; i++)
        {
            Dispatcher.UIThread.RunJobs();
            if (probe() is { } found) return found;
            await Task.Delay(10);
        }
        throw new TimeoutException("Nothing appeared.");
    }
}
