using Models.Collections;
using Models.Forms.Form1;
using Models.Forms.Form2;
using Models.Forms.Form5;
using Models.Interfaces;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace Models.Forms;

/// <summary>
/// Строка формы отчёта.
/// </summary>
public abstract class Form : BindableEntity, INumberInOrder
{
    public int Id { get; set; }

    public int ReportId { get; set; }

    public Report? Report { get; set; }

    public int NumberInOrder_DB { get; set; }

    [NotMapped]
    public BindableValue<int> NumberInOrder => Bind(() => NumberInOrder_DB, x => NumberInOrder_DB = x);

    [NotMapped]
    public long Order => NumberInOrder_DB;

    /// <summary>
    /// The text wrappers of the row's columns after № п/п, in the order of the grid's columns.
    /// </summary>
    [NotMapped]
    public BindableValue<string?>[] Columns => GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
        .Where(x => x.PropertyType == typeof(BindableValue<string?>))
        .Select(x => (BindableValue<string?>)x.GetValue(this)!)
        .ToArray();

    /// <summary>
    /// Новая строка формы по её номеру; null, если такой формы в программе нет.
    /// </summary>
    public static Form? New(string formNum) => formNum switch
    {
        "1.7" => new Form17(),
        "1.8" => new Form18(),
        "2.3" => new Form23(),
        "5.7" => new Form57(),
        _ => null
    };
}
