using System;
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

    public async void Execute(object? parameter) => await AsyncExecute(parameter);

    public abstract Task AsyncExecute(object? parameter);
}
