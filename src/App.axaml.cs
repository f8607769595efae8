/*
 * Loads the application's XAML, then, only under a classic desktop lifetime, creates the main
 * window bound to a new MainWindowVM before the base completion handler runs.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Client_App.ViewModels;
using Client_App.Views;

namespace Client_App;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow { DataContext = new MainWindowVM() };
        }
        base.OnFrameworkInitializationCompleted();
    }
}
