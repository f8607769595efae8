namespace Client_App.ViewModels.Forms.Forms1.Items;

/// <summary>
/// Код операции.
/// </summary>
public record OperationCodeItem(string Code);

/// <summary>
/// Вид документа.
/// </summary>
public record DocumentVidItem(string DisplayCode);

/// <summary>
/// Код переработки или сортировки РАО.
/// </summary>
public record RefineOrSortRAOCodeItem(string Code);
