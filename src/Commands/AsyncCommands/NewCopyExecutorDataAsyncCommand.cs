/*
 * Fills the executor fields of the open report from the report in the form's selection popup that
 * has the latest period. All the work is synchronous, so the method returns a completed task.
 */
using Client_App.ViewModels.Forms;
using Models.Collections;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands;

/// <summary>
/// Копирование данных составителя из последнего другого отчёта той же формы.
/// </summary>
public class NewCopyExecutorDataAsyncCommand(BaseFormVM formVM) : BaseAsyncCommand
{
    public override Task AsyncExecute(object? parameter)
    {
        // Формы 1.x упорядочены по дате конца периода, остальные по году.
        var byYear = !formVM.FormType.StartsWith('1');
        // The key is the parsed year, or the day number of the period end date; text that does not
        // parse gives null.
        int? Key(Report x) => byYear
            ? int.TryParse(x.Year_DB, out var year) ? year : null
            : DateOnly.TryParse(x.EndPeriod_DB, out var end) ? end.DayNumber : null;

        // Reports with a null key are dropped before MaxBy, so with no popup or no dated report
        // nothing is changed.
        var source = (formVM.SelectReportPopupVM?.Reports ?? []).Where(x => Key(x) != null).MaxBy(Key);
        if (source is null) return Task.CompletedTask;
        var report = formVM.Report;
        // Writing through the wrappers rather than the _DB fields marks an Unchanged report
        // Modified and notifies bound controls.
        report.ExecutorName.Value = source.ExecutorName_DB;
        report.ExecutorPosition.Value = source.ExecutorPosition_DB;
        report.ExecutorPhone.Value = source.ExecutorPhone_DB;
        report.ExecutorEmail.Value = source.ExecutorEmail_DB;
        return Task.CompletedTask;
    }
}
