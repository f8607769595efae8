/*
 * Row of form 1.7, created by Form.New("1.7"), with Id, ReportId and the order number coming from
 * the base class. Nearly every column is a nullable string _DB property paired with a wrapper made
 * through BindText, so an empty entry is saved as null. Form.Columns collects every
 * BindableValue<string?> wrapper declared here, DocumentVid included, and the Excel import fills
 * them by position. Adding, removing or reordering wrappers can therefore change which sheet
 * column feeds which field.
 */
namespace Models.Forms.Form1;

public class Form17 : Form
{
    public string? OperationCode_DB { get; set; }

    /// <summary>
    /// The wrapper is created on first access and cached by property name, so every read of
    /// OperationCode returns the same object and its bindings stay attached.
    /// </summary>
    public BindableValue<string?> OperationCode => BindText(() => OperationCode_DB, x => OperationCode_DB = x);

    public string? OperationDate_DB { get; set; }

    /// <summary>
    /// Dates are kept as the entered text; nothing here parses or checks them.
    /// </summary>
    public BindableValue<string?> OperationDate => BindText(() => OperationDate_DB, x => OperationDate_DB = x);

    public string? PackName_DB { get; set; }

    public BindableValue<string?> PackName => BindText(() => PackName_DB, x => PackName_DB = x);

    public string? PackType_DB { get; set; }

    public BindableValue<string?> PackType => BindText(() => PackType_DB, x => PackType_DB = x);

    public string? PackFactoryNumber_DB { get; set; }

    public BindableValue<string?> PackFactoryNumber => BindText(() => PackFactoryNumber_DB, x => PackFactoryNumber_DB = x);

    public string? PackNumber_DB { get; set; }

    public BindableValue<string?> PackNumber => BindText(() => PackNumber_DB, x => PackNumber_DB = x);

    public string? FormingDate_DB { get; set; }

    public BindableValue<string?> FormingDate => BindText(() => FormingDate_DB, x => FormingDate_DB = x);

    public string? PassportNumber_DB { get; set; }

    public BindableValue<string?> PassportNumber => BindText(() => PassportNumber_DB, x => PassportNumber_DB = x);

    /// <summary>
    /// Volume and mass are text as well, so their number format depends only on what is entered.
    /// </summary>
    public string? Volume_DB { get; set; }

    public BindableValue<string?> Volume => BindText(() => Volume_DB, x => Volume_DB = x);

    public string? Mass_DB { get; set; }

    public BindableValue<string?> Mass => BindText(() => Mass_DB, x => Mass_DB = x);

    public string? Radionuclids_DB { get; set; }

    public BindableValue<string?> Radionuclids => BindText(() => Radionuclids_DB, x => Radionuclids_DB = x);

    public string? SpecificActivity_DB { get; set; }

    public BindableValue<string?> SpecificActivity => BindText(() => SpecificActivity_DB, x => SpecificActivity_DB = x);

    /// <summary>
    /// Document kind is the only column stored as a byte. Its wrapper is still a string, so it
    /// counts among Columns. Any text that byte.TryParse rejects, such as "300" or "1.5", is also
    /// stored as null, and a stored 3 reads back as "3".
    /// </summary>
    public byte? DocumentVid_DB { get; set; }

    /// <summary>
    /// "-" or an empty value is stored as null.
    /// </summary>
    public BindableValue<string?> DocumentVid => Bind(() => DocumentVid_DB?.ToString(), x => DocumentVid_DB = byte.TryParse(x, out var vid) ? vid : null);

    public string? DocumentNumber_DB { get; set; }

    public BindableValue<string?> DocumentNumber => BindText(() => DocumentNumber_DB, x => DocumentNumber_DB = x);

    public string? DocumentDate_DB { get; set; }

    public BindableValue<string?> DocumentDate => BindText(() => DocumentDate_DB, x => DocumentDate_DB = x);

    /// <summary>
    /// OKPO codes are kept as text, which preserves any leading zeros.
    /// </summary>
    public string? ProviderOrRecieverOKPO_DB { get; set; }

    public BindableValue<string?> ProviderOrRecieverOKPO => BindText(() => ProviderOrRecieverOKPO_DB, x => ProviderOrRecieverOKPO_DB = x);

    public string? TransporterOKPO_DB { get; set; }

    public BindableValue<string?> TransporterOKPO => BindText(() => TransporterOKPO_DB, x => TransporterOKPO_DB = x);

    public string? StoragePlaceName_DB { get; set; }

    public BindableValue<string?> StoragePlaceName => BindText(() => StoragePlaceName_DB, x => StoragePlaceName_DB = x);

    public string? StoragePlaceCode_DB { get; set; }

    public BindableValue<string?> StoragePlaceCode => BindText(() => StoragePlaceCode_DB, x => StoragePlaceCode_DB = x);

    /// <summary>
    /// CodeRAO and StatusRAO are plain text with no validation here.
    /// </summary>
    public string? CodeRAO_DB { get; set; }

    public BindableValue<string?> CodeRAO => BindText(() => CodeRAO_DB, x => CodeRAO_DB = x);

    public string? StatusRAO_DB { get; set; }

    public BindableValue<string?> StatusRAO => BindText(() => StatusRAO_DB, x => StatusRAO_DB = x);

    /// <summary>
    /// Volume and mass outside the pack are separate columns from Volume and Mass, each with its
    /// own wrapper and its own position in Columns.
    /// </summary>
    public string? VolumeOutOfPack_DB { get; set; }

    public BindableValue<string?> VolumeOutOfPack => BindText(() => VolumeOutOfPack_DB, x => VolumeOutOfPack_DB = x);

    public string? MassOutOfPack_DB { get; set; }

    public BindableValue<string?> MassOutOfPack => BindText(() => MassOutOfPack_DB, x => MassOutOfPack_DB = x);

    public string? Quantity_DB { get; set; }

    public BindableValue<string?> Quantity => BindText(() => Quantity_DB, x => Quantity_DB = x);

    /// <summary>
    /// The tritium, beta-gamma, alpha and transuranium activities are four separate text columns.
    /// </summary>
    public string? TritiumActivity_DB { get; set; }

    public BindableValue<string?> TritiumActivity => BindText(() => TritiumActivity_DB, x => TritiumActivity_DB = x);

    public string? BetaGammaActivity_DB { get; set; }

    public BindableValue<string?> BetaGammaActivity => BindText(() => BetaGammaActivity_DB, x => BetaGammaActivity_DB = x);

    public string? AlphaActivity_DB { get; set; }

    public BindableValue<string?> AlphaActivity => BindText(() => AlphaActivity_DB, x => AlphaActivity_DB = x);

    public string? TransuraniumActivity_DB { get; set; }

    public BindableValue<string?> TransuraniumActivity => BindText(() => TransuraniumActivity_DB, x => TransuraniumActivity_DB = x);

    public string? RefineOrSortRAOCode_DB { get; set; }

    public BindableValue<string?> RefineOrSortRAOCode => BindText(() => RefineOrSortRAOCode_DB, x => RefineOrSortRAOCode_DB = x);

    public string? Subsidy_DB { get; set; }

    public BindableValue<string?> Subsidy => BindText(() => Subsidy_DB, x => Subsidy_DB = x);

    public string? FcpNumber_DB { get; set; }

    public BindableValue<string?> FcpNumber => BindText(() => FcpNumber_DB, x => FcpNumber_DB = x);

    /// <summary>
    /// ContractNumber is the last wrapper declared, so with the columns taken in declaration order
    /// it is the last field filled from a sheet row.
    /// </summary>
    public string? ContractNumber_DB { get; set; }

    public BindableValue<string?> ContractNumber => BindText(() => ContractNumber_DB, x => ContractNumber_DB = x);
}
