namespace Client_App.ViewModels.Forms.Forms1.Items;

/// <summary>
/// Код операции.
/// </summary>
public record OperationCodeItem(string Code)
{
    public override string ToString() => Code;
}

/// <summary>
/// Вид документа.
/// </summary>
public record DocumentVidItem(string DisplayCode)
{
    public override string ToString() => DisplayCode;
}

/// <summary>
/// Код переработки или сортировки РАО.
/// </summary>
public record RefineOrSortRAOCodeItem(string Code)
{
    public override string ToString() => Code;
}
