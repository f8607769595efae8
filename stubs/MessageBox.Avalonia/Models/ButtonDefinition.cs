// Stand-in for the MessageBox.Avalonia 2.x API: one button of a custom dialog.
namespace MessageBox.Avalonia.Models;

public class ButtonDefinition
{
    public string Name { get; set; } = "";
}
