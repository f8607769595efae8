using Models.DTO;

namespace Client_App.ViewModels.ExcelExport.Snk;

/// <summary>
/// Параметры проверки инвентаризаций, вводимые в диалоге.
/// </summary>
public class CheckInventoriesVM
{
    public int WriteoffId { get; set; }

    public int ShortageId { get; set; }

    public SnkParamsDto SnkParams { get; } = new() { OrganizationFrom = 1, OrganizationTo = 999999 };
}
