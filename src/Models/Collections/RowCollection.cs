/*
 * Observable list of a report's form rows, typed as the base Form, with a typed copy through
 * ToList<T> and an in-place sort by order number.
 */
using Models.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Models.Collections;

/// <summary>
/// Строки отчёта.
/// </summary>
public class RowCollection : ObservableCollection<Form>
{
    public IEnumerable<Form> GetEnumerable() => this;

    public List<T> ToList<T>() where T : Form => this.OfType<T>().ToList();

    /// <summary>
    /// Сортировка строк по номеру п/п.
    /// </summary>
    public Task SortAsync()
    {
        // OrderBy is stable, so rows with equal numbers keep their relative order.
        var sorted = this.OrderBy(x => x.Order).ToList();
        for (var i = 0; i < sorted.Count; i++)
        {
            var index = IndexOf(sorted[i]);
            // Rows are moved in place, so the same row objects stay bound. For numbers 3,1,2:
            // index 1 moves to 0, giving 1,3,2, then index 2 moves to 1, giving 1,2,3.
            if (index != i) Move(index, i);
        }
        return Task.CompletedTask;
    }
}
