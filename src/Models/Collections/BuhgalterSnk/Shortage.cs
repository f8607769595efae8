using Spravochniki;
using System;
using System.Collections.Generic;

namespace Models.Collections.BuhgalterSnk;

/// <summary>
/// Недостача (агрегация изделий) с реквизитами Mi08B11, Mi08B12.
/// </summary>
public class Shortage
{
    public int Id { get; set; }
    public string? Mi08B11 { get; set; }
    public string? Mi08B12 { get; set; }
    public List<TableProduct> TableProducts { get; set; } = [];
}

/// <summary>
/// Изделие недостачи; серийный номер пуст у изделий, учитываемых количеством.
/// </summary>
public class TableProduct
{
    public int Id { get; set; }
    public int ShortageId { get; set; }
    public int? TableProductTypeId { get; set; }
    public TableProductType? TableProductType { get; set; }
    public string? SerialNumber { get; set; }
    public DateTime MinWarrantyDate { get; set; }
    public List<TableProductSnk> TableProductSnks { get; set; } = [];
}

/// <summary>
/// Строка списания изделия.
/// </summary>
public class TableProductSnk
{
    public int Id { get; set; }
    public int TableProductId { get; set; }
    public int TableWriteoffSnkId { get; set; }
    public TableWriteoffSnk TableWriteoffSnk { get; set; } = null!;
}

/// <summary>
/// Списание от поставщика.
/// </summary>
public class TableWriteoffSnk
{
    public int Id { get; set; }
    public int? TableProviderId { get; set; }
    public TableProvider? TableProvider { get; set; }
}

/// <summary>
/// Папка трудозатрат организации за период.
/// </summary>
public class BuhSnkSprFolder
{
    public int Id { get; set; }
    public int RepsId { get; set; }
    public DateOnly? StartDate { get; set; }
    public DateOnly? EndDate { get; set; }
}

/// <summary>
/// Номер документа с датами изготовления и отправки.
/// </summary>
public class BuhSnkDocNumProdSenderDate
{
    public int Id { get; set; }
    public int BuhSnkSprFolderId { get; set; }
    public string FormNum { get; set; } = "";
    public string? DocNum { get; set; }
    public string? ProdDate { get; set; }
    public string? SenderDate { get; set; }
}
