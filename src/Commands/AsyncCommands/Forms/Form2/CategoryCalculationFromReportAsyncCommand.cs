/*
 * Summarizes the selected Form 2.3 rows in one notice. Rows are grouped by RAO category, with a
 * row count, summed volume and summed mass per category, and rows whose code gives no category are
 * listed after the groups.
 */
using Client_App.ViewModels.Forms.Forms2;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Forms.Form2;

/// <summary>
/// Категории РАО выбранных строк по коду РАО с числом строк, объёмом и массой (Ctrl+Y).
/// </summary>
public class CategoryCalculationFromReportAsyncCommand(Form_23VM formVM) : Form23BaseAsyncCommand(formVM)
{
    /// <summary>
    /// Категория по удельной активности — 2-й символ 11-значного кода РАО; иначе null.
    /// </summary>
    public static string? Category(string? codeRAO) => codeRAO?.Trim() is { Length: 11 } code
        ? code[1] switch
        {
            '0' => "ОНАО (очень низкоактивные)",
            '1' => "НАО (низкоактивные)",
            '2' => "САО (среднеактивные)",
            '3' => "ВАО (высокоактивные)",
            _ => null
        }
        : null;

    /// <summary>
    /// Accepts a comma or a dot as the decimal separator, so "1,5" becomes 1.5. Null or unparsable
    /// values count as 0.
    /// </summary>
    private static double Number(string? value) =>
        double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;

    public override async Task AsyncExecute(object? parameter)
    {
        var rows = Rows(parameter);
        // With no rows selected, no message is shown.
        if (rows.Count == 0) return;
        // Groups are ordered by the code's second character, so the categories appear from '0' to
        // '3'.
        var lines = rows.Where(x => Category(x.CodeRAO_DB) != null)
            .GroupBy(x => Category(x.CodeRAO_DB)).OrderBy(x => x.First().CodeRAO_DB!.Trim()[1])
            .Select(x => $"{x.Key}: строк {x.Count()}, объём {x.Sum(r => Number(r.Volume_DB))} куб. м, масса {x.Sum(r => Number(r.Mass_DB))} т")
            .Concat(rows.Where(x => Category(x.CodeRAO_DB) == null)
                .Select(x => $"Строка № {x.NumberInOrder_DB}: код РАО «{x.CodeRAO_DB}» не даёт категории"));
        await ShowMessage("Расчёт категорий РАО", string.Join(Environment.NewLine, lines));
    }
}
