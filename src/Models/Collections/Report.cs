/*
 * Entity for one report. Its database columns end in _DB, and the ones edited in windows also have
 * a BindableValue wrapper, which BindableEntity.Bind creates once per property and caches. A
 * wrapper's setter moves an Unchanged report to Modified. Rows holds the form's lines, linked back
 * by ReportId as DBModel configures, and ReportsId links the report to its organization.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.Threading.Tasks;

namespace Models.Collections;

/// <summary>
/// Отчёт организации: титульный (1.0, 2.0, 4.0, 5.0) или отчёт по форме со строками.
/// </summary>
public class Report : BindableEntity
{
    public int Id { get; set; }

    [NotMapped]
    public int GetId => Id;

    public int? ReportsId { get; set; }

    public Reports? Reports { get; set; }

    public RowCollection Rows { get; set; } = new();

    /// <summary>
    /// Rows is returned only when the number matches FormNum_DB; any other number gets a new empty
    /// collection that is not tied to the report, so adding to it leaves the report as it was.
    /// </summary>
    public RowCollection this[string formNum] => formNum == FormNum_DB ? Rows : new();

    public string FormNum_DB { get; set; } = "";

    #region Period

    public string? StartPeriod_DB { get; set; }

    /// <summary>
    /// The period wrappers use Bind rather than BindText, so an empty string is stored as an empty
    /// string, not as null.
    /// </summary>
    public BindableValue<string?> StartPeriod => Bind(() => StartPeriod_DB, x => StartPeriod_DB = x);

    public string? EndPeriod_DB { get; set; }

    public BindableValue<string?> EndPeriod => Bind(() => EndPeriod_DB, x => EndPeriod_DB = x);

    public string? Year_DB { get; set; }

    public BindableValue<string?> Year => Bind(() => Year_DB, x => Year_DB = x);

    /// <summary>
    /// Fields without a wrapper change only through direct assignment, which leaves State as it is.
    /// </summary>
    public string? ExportDate_DB { get; set; }

    public string? CorrectionNumber_DB { get; set; }

    public string? Comments_DB { get; set; }

    #endregion

    #region Master

    public string? RegNoRep_DB { get; set; }

    public BindableValue<string?> RegNoRep => Bind(() => RegNoRep_DB, x => RegNoRep_DB = x);

    public string? OkpoRep_DB { get; set; }

    public BindableValue<string?> OkpoRep => Bind(() => OkpoRep_DB, x => OkpoRep_DB = x);

    public string? ShortName_DB { get; set; }

    public string? SubjectCode_DB { get; set; }

    public string? Subject_DB { get; set; }

    public string? CenterShortName_DB { get; set; }

    #endregion

    #region Executor

    public string? ExecutorName_DB { get; set; }

    public BindableValue<string?> ExecutorName => Bind(() => ExecutorName_DB, x => ExecutorName_DB = x);

    public string? ExecutorPosition_DB { get; set; }

    public BindableValue<string?> ExecutorPosition => Bind(() => ExecutorPosition_DB, x => ExecutorPosition_DB = x);

    public string? ExecutorPhone_DB { get; set; }

    public BindableValue<string?> ExecutorPhone => Bind(() => ExecutorPhone_DB, x => ExecutorPhone_DB = x);

    public string? ExecutorEmail_DB { get; set; }

    public BindableValue<string?> ExecutorEmail => Bind(() => ExecutorEmail_DB, x => ExecutorEmail_DB = x);

    #endregion

    /// <summary>
    /// Сортировка строк по номеру п/п.
    /// </summary>
    public Task SortAsync() => Rows.SortAsync();

    /// <summary>
    /// Отмечает отчёт и его строки как неизменённые.
    /// </summary>
    public void MarkedAllDataAsUnchanged()
    {
        // While a report or row is Added, wrapper edits leave it Added; after this reset, the next
        // wrapper edit turns Unchanged into Modified.
        State = EntityState.Unchanged;
        foreach (var row in Rows) row.State = EntityState.Unchanged;
    }
}
