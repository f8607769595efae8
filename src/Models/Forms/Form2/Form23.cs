/*
 * Describes one row of form 2.3 as nullable string properties with the _DB suffix, each exposed to
 * the grid through a BindableValue wrapper whose getter and setter lambdas read and write that
 * property. Because BaseWindow makes a column for each declared wrapper, adding one here adds a
 * grid column.
 */
namespace Models.Forms.Form2;

public class Form23 : Form
{
    public string? StoragePlaceName_DB { get; set; }

    public BindableValue<string?> StoragePlaceName => BindText(() => StoragePlaceName_DB, x => StoragePlaceName_DB = x);

    public string? StoragePlaceCode_DB { get; set; }

    public BindableValue<string?> StoragePlaceCode => BindText(() => StoragePlaceCode_DB, x => StoragePlaceCode_DB = x);

    public string? ProjectVolume_DB { get; set; }

    public BindableValue<string?> ProjectVolume => BindText(() => ProjectVolume_DB, x => ProjectVolume_DB = x);

    public string? CodeRAO_DB { get; set; }

    public BindableValue<string?> CodeRAO => BindText(() => CodeRAO_DB, x => CodeRAO_DB = x);

    public string? Volume_DB { get; set; }

    public BindableValue<string?> Volume => BindText(() => Volume_DB, x => Volume_DB = x);

    public string? Mass_DB { get; set; }

    public BindableValue<string?> Mass => BindText(() => Mass_DB, x => Mass_DB = x);

    public string? QuantityOZIII_DB { get; set; }

    public BindableValue<string?> QuantityOZIII => BindText(() => QuantityOZIII_DB, x => QuantityOZIII_DB = x);

    /// <summary>
    /// The expiration date is plain text; nothing here parses or checks it.
    /// </summary>
    public string? ExpirationDate_DB { get; set; }

    public BindableValue<string?> ExpirationDate => BindText(() => ExpirationDate_DB, x => ExpirationDate_DB = x);

    public string? DocumentName_DB { get; set; }

    public BindableValue<string?> DocumentName => BindText(() => DocumentName_DB, x => DocumentName_DB = x);
}
