/*
 * Starts the Avalonia desktop application on an STA thread after switching the process to the
 * ru-RU culture.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using System;
using System.Globalization;

namespace Client_App;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Runs first so the window, and threads started later through the Default culture
        // properties, all use ru-RU.
        SetCulture();
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    /// <summary>
    /// Даты вводятся как дд.ММ.гггг и разбираются в культуре ru-RU.
    /// </summary>
    public static void SetCulture()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
    }

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace().UseReactiveUI();
}
