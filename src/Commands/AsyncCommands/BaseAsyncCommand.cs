/*
 * Base for commands whose work is asynchronous: the ICommand entry point Execute awaits the
 * abstract AsyncExecute, and subclasses share a lookup of the owner window and an OK-only
 * notification dialog. CanExecute is true unless a subclass overrides it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using MessageBox.Avalonia;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Client_App.Commands.AsyncCommands;

/// <summary>
/// Асинхронная команда: Execute запускает AsyncExecute.
/// </summary>
public abstract class BaseAsyncCommand : ICommand
{
    public event EventHandler? CanExecuteChanged;

    public virtual bool CanExecute(object? parameter) => true;

    /// <summary>
    /// Execute is async void because ICommand returns nothing to await. An exception from
    /// AsyncExecute does not reach the caller and is raised on the synchronization context instead.
    /// </summary>
    public async void Execute(object? parameter) => await AsyncExecute(parameter);

    public abstract Task AsyncExecute(object? parameter);

    /// <summary>
    /// Активное окно программы, иначе главное окно.
    /// </summary>
    protected static Window? OwnerWindow => Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
        ? desktop.Windows.FirstOrDefault(x => x.IsActive) ?? desktop.MainWindow
        : null;

    /// <summary>
    /// Уведомление пользователю.
    /// </summary>
    protected static async Task ShowMessage(string title, string message)
    {
        // Shown modally over OwnerWindow, so a desktop lifetime with a window is expected here.
        // The await returns once the user closes the dialog.
        await MessageBoxManager.GetMessageBoxStandardWindow(new MessageBoxStandardParams
        {
            ButtonDefinitions = ButtonEnum.Ok,
            ContentTitle = title,
            ContentHeader = "Уведомление",
            ContentMessage = message,
            MinWidth = 400,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        }).ShowDialog(OwnerWindow!);
    }
}
