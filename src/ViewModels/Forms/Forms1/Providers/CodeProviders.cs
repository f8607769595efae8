/*
 * Supplies fixed code lists for form 1.x fields in two shapes: read-only lists of item records for
 * drop-downs, built once when each class is initialized, and a fresh HashSet of code strings for
 * checking whether a value is allowed. Form 1.8 operation codes are the form 1.7 set with three
 * codes taken out.
 */
using Client_App.ViewModels.Forms.Forms1.Items;
using System.Collections.Generic;
using System.Linq;

namespace Client_App.ViewModels.Forms.Forms1.Providers;

public static class OperationCodesProvider
{
    private static readonly string[] Form17Codes =
        ["10", "11", "12", "13", "14", "15", "16", "17", "18", "21", "22", "25", "26", "27", "28", "29",
         "31", "32", "35", "36", "37", "38", "39", "41", "42", "43", "44", "45", "46", "47", "48", "49",
         "51", "52", "53", "54", "55", "56", "57", "58", "59", "61", "62", "63", "64", "65", "66", "67", "68",
         "71", "72", "73", "74", "75", "76", "97", "98", "99"];

    /// <summary>
    /// Except keeps the order of Form17Codes and drops "49", "58" and "59", leaving 55 of the 58
    /// codes.
    /// </summary>
    private static readonly string[] Form18Codes = Form17Codes.Except(["49", "58", "59"]).ToArray();

    public static IReadOnlyList<OperationCodeItem> AllOperationCodes { get; } = Form17Codes.Select(x => new OperationCodeItem(x)).ToList();

    /// <summary>
    /// Each call builds a new HashSet, so a caller that changes the result does not affect other
    /// callers or the source array.
    /// </summary>
    public static ICollection<string> GetValidCodesForForm17() => new HashSet<string>(Form17Codes);

    public static ICollection<string> GetValidCodesForForm18() => new HashSet<string>(Form18Codes);
}

public static class DocumentVidProvider
{
    /// <summary>
    /// Lists kinds 1 to 19 for selection, including 16, 17 and 18, which the valid set below leaves
    /// out.
    /// </summary>
    public static IReadOnlyList<DocumentVidItem> AllDocumentVids { get; } =
        Enumerable.Range(1, 19).Select(x => new DocumentVidItem(x.ToString())).ToList();

    /// <summary>
    /// 1–15 и 19.
    /// </summary>
    public static ICollection<string> GetValidCodesForForms17To18() =>
        new HashSet<string>(Enumerable.Range(1, 15).Append(19).Select(x => x.ToString()));
}

public static class RefineOrSortRAOCodeProvider
{
    private static readonly string[] Codes =
        ["11", "12", "13", "14", "15", "16", "17", "18", "19", "21", "22", "23", "24", "25", "26", "29",
         "31", "32", "33", "34", "35", "36", "39", "41", "42", "43", "44", "45", "49", "51", "52", "53",
         "54", "55", "56", "59", "61", "62", "63", "64", "69", "71", "72", "73", "74", "79", "99"];

    public static IReadOnlyList<RefineOrSortRAOCodeItem> AllRefineOrSortRAOCodes { get; } = Codes.Select(x => new RefineOrSortRAOCodeItem(x)).ToList();

    public static ICollection<string> GetValidCodes() => new HashSet<string>(Codes);
}
