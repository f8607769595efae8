/*
 * Describes one row of form 5.7 as nullable string properties with the _DB suffix, each wrapped
 * for the grid by BindText with lambdas that read and write it.
 */
namespace Models.Forms.Form5;

public class Form57 : Form
{
    public string? RegNo_DB { get; set; }

    public BindableValue<string?> RegNo => BindText(() => RegNo_DB, x => RegNo_DB = x);

    /// <summary>
    /// The OKPO is stored as text, so its digits and length are not checked in this class.
    /// </summary>
    public string? OKPO_DB { get; set; }

    public BindableValue<string?> OKPO => BindText(() => OKPO_DB, x => OKPO_DB = x);

    public string? Name_DB { get; set; }

    public BindableValue<string?> Name => BindText(() => Name_DB, x => Name_DB = x);

    public string? Recognizance_DB { get; set; }

    public BindableValue<string?> Recognizance => BindText(() => Recognizance_DB, x => Recognizance_DB = x);

    public string? License_DB { get; set; }

    public BindableValue<string?> License => BindText(() => License_DB, x => License_DB = x);

    public string? Practice_DB { get; set; }

    public BindableValue<string?> Practice => BindText(() => Practice_DB, x => Practice_DB = x);

    public string? Note_DB { get; set; }

    public BindableValue<string?> Note => BindText(() => Note_DB, x => Note_DB = x);
}
