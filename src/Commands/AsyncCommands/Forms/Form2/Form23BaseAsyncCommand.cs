using Avalonia.Controls;
using Client_App.ViewModels.Forms.Forms2;
using Models.Collections;
using Models.Forms;
using Models.Forms.Form2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Forms.Form2;

/// <summary>
/// Основа команд формы 2.3: выбранные строки, окно формы, имя паспорта, порядок отчётов.
/// </summary>
public abstract class Form23BaseAsyncCommand(Form_23VM formVM) : BaseAsyncCommand
{
    protected Form_23VM VM => formVM;

    /// <summary>
    /// Окно формы этой view model, иначе активное окно программы.
    /// </summary>
    protected Window? FormWindow => VM.FormWindow ?? OwnerWindow;

    /// <summary>
    /// Строки 2.3 из параметра: выбранные строки или одна строка.
    /// </summary>
    public static List<Form23> Rows(object? parameter) =>
        (parameter as IEnumerable<Form> ?? (parameter is Form form ? [form] : [])).OfType<Form23>().ToList();

    /// <summary>
    /// Имя паспорта пункта хранения первой выбранной строки: ОКПО#код#наименование.
    /// Если поле не заполнено — сообщение о нём и null.
    /// </summary>
    protected async Task<string?> GetPasName(object? parameter, string title)
    {
        if (Rows(parameter).FirstOrDefault() is not { } row) return null;
        (string Name, string? Value)[] fields =
        [
            ("ОКПО", VM.Reports.Master_DB.OkpoRep.Value),
            ("код пункта хранения", row.StoragePlaceCode_DB),
            ("наименование пункта хранения", row.StoragePlaceName_DB)
        ];
        var empty = fields.Where(x => string.IsNullOrWhiteSpace(x.Value)).Select(x => x.Name).ToList();
        if (empty.Count == 0) return string.Join("#", fields.Select(x => x.Value!.Trim()));
        await ShowMessage(title, $"Не заполнено: {string.Join(", ", empty)}.{Environment.NewLine}Имя паспорта не составлено.");
        return null;
    }

    #region Reports order

    /// <summary>
    /// Дата отчёта для порядка: год, иначе начало периода; null, если их нет.
    /// </summary>
    public static DateOnly? Key(Report report) =>
        int.TryParse(report.Year_DB, out var year) && year is > 0 and < 10000 ? new DateOnly(year, 1, 1)
        : DateOnly.TryParse(report.StartPeriod_DB, out var start) ? start : null;

    /// <summary>
    /// Год или период отчёта, как его видит пользователь.
    /// </summary>
    public static string Period(Report report) => report.Year_DB ?? $"{report.StartPeriod_DB}-{report.EndPeriod_DB}";

    #endregion
}
