/*
 * Copies the first selected Form 2.3 row into the next report of the same organization and form,
 * then saves only that copy. The next report is the one with the smallest Key above the open
 * report's Key. If the open report has no Key, or no report follows it, a notice says the row was
 * not moved.
 */
using Client_App.ViewModels.Forms.Forms2;
using Microsoft.EntityFrameworkCore;
using Models.DBRealization;
using Models.Forms.Form2;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Forms.Form2;

/// <summary>
/// Перенос выбранной строки в следующий отчёт организации по той же форме (Ctrl+J):
/// в отчёт, чей год (период) идёт следом за годом (периодом) открытого.
/// </summary>
public class SourceTransmissionAsyncCommand(Form_23VM formVM) : Form23BaseAsyncCommand(formVM)
{
    public override async Task AsyncExecute(object? parameter)
    {
        const string title = "Передача источника";
        if (Rows(parameter).FirstOrDefault() is not { } row) return;
        var report = VM.Report;
        // A null Key never compares greater, so reports without one are skipped. For example, if
        // the open report is for year N and the others are for N-1, N+2 and N+1, then N+1 is
        // chosen.
        var next = Key(report) is { } key
            ? VM.Reports.Report_Collection
                .Where(x => x != report && x.FormNum_DB == report.FormNum_DB && Key(x) > key)
                .MinBy(Key)
            : null;
        if (next is null)
        {
            await ShowMessage(title, $"У организации нет отчёта по форме {report.FormNum_DB}, следующего за {Period(report)}.{Environment.NewLine}Строка не перенесена.");
            return;
        }

        // The new number is one past the target's largest; an empty target gives 0 + 1 = 1.
        var copy = new Form23 { Report = next, NumberInOrder_DB = next.Rows.Select(x => x.NumberInOrder_DB).DefaultIfEmpty().Max() + 1 };
        for (var i = 0; i < row.Columns.Length; i++) copy.Columns[i].Value = row.Columns[i].Value;
        next.Rows.Add(copy);

        // Сохраняется только перенесённая строка: несохранённые правки открытой формы
        // остаются до её собственного сохранения.
        var db = StaticConfiguration.DBModel;
        // With automatic change detection off, the save skips property edits on other tracked
        // entities, while the added copy is still inserted.
        db.ChangeTracker.AutoDetectChangesEnabled = false;
        try
        {
            db.Forms.Add(copy);
            await db.SaveChangesAsync();
        }
        finally
        {
            // Restored in finally, so a failed save does not leave detection off on the shared
            // context.
            db.ChangeTracker.AutoDetectChangesEnabled = true;
        }
        copy.State = EntityState.Unchanged;
        await ShowMessage(title, $"Строка перенесена в отчёт по форме {next.FormNum_DB} за {Period(next)} под № {copy.NumberInOrder_DB}.");
    }
}
