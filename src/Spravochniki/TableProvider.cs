/*
 * Two plain data classes, a provider and a product type, each with an integer Id.
 */
namespace Spravochniki;

/// <summary>
/// Поставщик.
/// </summary>
public class TableProvider
{
    public int Id { get; set; }
    /// <summary>
    /// Name and Inn start as empty strings rather than null; Land, Lpunkt and Nul start as null.
    /// </summary>
    public string Name { get; set; } = "";
    public string Inn { get; set; } = "";
    public string? Land { get; set; }
    public string? Lpunkt { get; set; }
    public string? Nul { get; set; }
}

/// <summary>
/// Тип изделия.
/// </summary>
public class TableProductType
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Gost { get; set; } = "";
}
