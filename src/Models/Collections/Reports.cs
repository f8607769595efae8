using System.Collections.Generic;
using System.Linq;

namespace Models.Collections;

/// <summary>
/// Организация: титульный отчёт (1.0, 2.0, 4.0, 5.0) и её отчёты.
/// </summary>
public class Reports : BindableEntity
{
    public int Id { get; set; }

    public int? MasterId { get; set; }

    public Report Master_DB { get; set; } = new();

    public ObservableCollectionWithItemPropertyChanged<Report> Report_Collection { get; set; } = new();
}

public static class ReportsExtensions
{
    /// <summary>
    /// Отчёт с данным Id среди отчётов организаций.
    /// </summary>
    public static Report? GetById(this IEnumerable<Reports> organizations, int id) =>
        organizations.SelectMany(x => x.Report_Collection.Prepend(x.Master_DB)).FirstOrDefault(x => x.Id == id);
}
