using System;
using System.Collections.Generic;

namespace Client_App.Commands.AsyncCommands.ExcelExport.Snk;

/// <summary>
/// Строка недостачи или трудозатрат. Record: ключи группировки сравниваются по значению.
/// </summary>
public record ShortFormDTO
{
    public bool NoNumber { get; set; }
    public ProviderInfo Provider { get; set; } = null!;
    public int TableProductsId { get; set; }
    public int Count { get; set; }
    public string ProductType { get; set; } = "";
    public string? Gost { get; set; }
    public DateTime? WarrantyDate { get; set; }
    public IReadOnlyList<string> Serials { get; set; } = Array.Empty<string>();
    public bool IsSerial => !NoNumber;

    /// <summary>
    /// Ключ серийного изделия: тип, поставщик и серийные номера (в Key). Ключ ключа равен ему самому,
    /// так как компараторы читают поля ключа и его собственный ключ.
    /// </summary>
    public ShortFormDTO HelperString => new() { ProductType = ProductType, Provider = Provider, Key = Key ?? string.Join(",", Serials) };

    /// <summary>
    /// Ключ типа изделия у поставщика: тип, поставщик, ГОСТ.
    /// </summary>
    public ShortFormDTO ProductTypeProvider => new() { ProductType = ProductType, Provider = Provider, Gost = Gost };

    public string? Key { get; init; }

    #region Costs

    public decimal? MainZarplataCost { get; set; }
    public decimal? TravelCardCost { get; set; }
    public decimal? TripCost { get; set; }
    public decimal? SizCost { get; set; }
    public decimal? MedicineCost { get; set; }
    public decimal? SocialBenefitCost { get; set; }
    public int? OrganizationId { get; set; }
    public int? DepartmentId { get; set; }
    public int? DepartmentAdresId { get; set; }

    #endregion
}

/// <summary>
/// Информация о поставщике; имя приводится к виду без лишних пробелов и кавычек.
/// </summary>
public class ProviderInfo(string name, string inn, string address, string mi08)
{
    public string Name { get; } = string.Join(" ", name.Replace("\"", "").Split(' ', StringSplitOptions.RemoveEmptyEntries));
    public string Inn { get; } = inn;
    public string Land { get; } = address.Split(',')[0];
    public string Lpunkt { get; } = address.Split(',')[1];
    public string Nul { get; } = address.Split(',')[2];
    public string Mi08B12 { get; } = mi08.Split(',')[1];
}

/// <summary>
/// Строка внешней таблицы выгрузки.
/// </summary>
public class OuterTableLine
{
    public string Number { get; set; } = "";
    public KodProductLine KodProduct { get; set; } = new();
    public string BusinessNumberProductType { get; set; } = "";
}

public class KodProductLine
{
    public string GostLocalCode { get; set; } = "";
}
