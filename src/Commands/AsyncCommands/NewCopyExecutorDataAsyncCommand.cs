using Client_App.ViewModels.Forms;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands;

/// <summary>
/// Копирование данных составителя из последнего другого отчёта той же формы.
/// </summary>
public class NewCopyExecutorDataAsyncCommand(BaseFormVM formVM) : BaseAsyncCommand
{
    public override Task AsyncExecute(object? parameter) => Task.CompletedTask;
}
