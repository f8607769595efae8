/*
 * Describes one row of form 1.8 as nullable properties with the _DB suffix, each paired with a
 * BindableValue<string?> wrapper that the base Form builds from a getter lambda and a setter
 * lambda over that property. Nearly every field is kept as text, including dates, volumes, masses
 * and activities, so no number or date is checked here; only the document kind is stored as a
 * byte. BaseWindow finds the wrappers by reflection among the properties this class declares and
 * makes a grid column for each, after the row-number column, binding the cell to the wrapper's
 * Value.
 */
namespace Models.Forms.Form1;

public class Form18 : Form
{
    public string? OperationCode_DB { get; set; }

    /// <summary>
    /// Each read of OperationCode calls BindText again; its getter lambda reads OperationCode_DB
    /// and its setter lambda writes it, so a value committed in the grid ends up in the stored
    /// property.
    /// </summary>
    public BindableValue<string?> OperationCode => BindText(() => OperationCode_DB, x => OperationCode_DB = x);

    /// <summary>
    /// The date is kept as the text the user typed; nothing in this class parses it or checks its
    /// shape.
    /// </summary>
    public string? OperationDate_DB { get; set; }

    public BindableValue<string?> OperationDate => BindText(() => OperationDate_DB, x => OperationDate_DB = x);

    public string? PassportNumber_DB { get; set; }

    public BindableValue<string?> PassportNumber => BindText(() => PassportNumber_DB, x => PassportNumber_DB = x);

    public string? IndividualNumberZHRO_DB { get; set; }

    public BindableValue<string?> IndividualNumberZHRO => BindText(() => IndividualNumberZHRO_DB, x => IndividualNumberZHRO_DB = x);

    /// <summary>
    /// Volume, mass and the activities below are strings too, so a value such as "1,5e-3" is stored
    /// as written and no numeric check happens in this class.
    /// </summary>
    public string? Volume6_DB { get; set; }

    public BindableValue<string?> Volume6 => BindText(() => Volume6_DB, x => Volume6_DB = x);

    public string? Mass7_DB { get; set; }

    public BindableValue<string?> Mass7 => BindText(() => Mass7_DB, x => Mass7_DB = x);

    public string? SaltConcentration_DB { get; set; }

    public BindableValue<string?> SaltConcentration => BindText(() => SaltConcentration_DB, x => SaltConcentration_DB = x);

    public string? Radionuclids_DB { get; set; }

    public BindableValue<string?> Radionuclids => BindText(() => Radionuclids_DB, x => Radionuclids_DB = x);

    public string? SpecificActivity_DB { get; set; }

    public BindableValue<string?> SpecificActivity => BindText(() => SpecificActivity_DB, x => SpecificActivity_DB = x);

    /// <summary>
    /// Kept as a byte, so DocumentVid uses Bind with a conversion instead of BindText: reading
    /// gives ToString of the byte or null, and writing keeps the value only when byte.TryParse
    /// accepts it. Typing "7" stores 7, while "19a" or "300" (outside 0 to 255) store null.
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

    public string? ProviderOrRecieverOKPO_DB { get; set; }

    public BindableValue<string?> ProviderOrRecieverOKPO => BindText(() => ProviderOrRecieverOKPO_DB, x => ProviderOrRecieverOKPO_DB = x);

    public string? TransporterOKPO_DB { get; set; }

    public BindableValue<string?> TransporterOKPO => BindText(() => TransporterOKPO_DB, x => TransporterOKPO_DB = x);

    public string? StoragePlaceName_DB { get; set; }

    public BindableValue<string?> StoragePlaceName => BindText(() => StoragePlaceName_DB, x => StoragePlaceName_DB = x);

    public string? StoragePlaceCode_DB { get; set; }

    public BindableValue<string?> StoragePlaceCode => BindText(() => StoragePlaceCode_DB, x => StoragePlaceCode_DB = x);

    public string? CodeRAO_DB { get; set; }

    public BindableValue<string?> CodeRAO => BindText(() => CodeRAO_DB, x => CodeRAO_DB = x);

    public string? StatusRAO_DB { get; set; }

    public BindableValue<string?> StatusRAO => BindText(() => StatusRAO_DB, x => StatusRAO_DB = x);

    public string? Volume20_DB { get; set; }

    public BindableValue<string?> Volume20 => BindText(() => Volume20_DB, x => Volume20_DB = x);

    public string? Mass21_DB { get; set; }

    public BindableValue<string?> Mass21 => BindText(() => Mass21_DB, x => Mass21_DB = x);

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

    public string? ContractNumber_DB { get; set; }

    public BindableValue<string?> ContractNumber => BindText(() => ContractNumber_DB, x => ContractNumber_DB = x);
}
