namespace Models.DTO;

/// <summary>
/// Параметры выгрузки СНК: диапазон Id организаций.
/// </summary>
public class SnkParamsDto
{
    public int OrganizationFrom { get; set; }
    public int OrganizationTo { get; set; }
}

/// <summary>
/// Номер документа с датами изготовления и отправки, в виде строк.
/// </summary>
public class ShortFormStringDatesDTO
{
    public string? SenderDT { get; set; }
    public string? ProdDT { get; set; }
    public string? GosNum { get; set; }
}
