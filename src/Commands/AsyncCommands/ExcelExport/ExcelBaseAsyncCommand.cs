namespace Client_App.Commands.AsyncCommands.ExcelExport;

/// <summary>
/// Основа команд выгрузки в Excel.
/// </summary>
public abstract class ExcelBaseAsyncCommand : BaseAsyncCommand
{
}
