// Stand-in for the MessageBox.Avalonia 2.x API: the dialog parameters the windows set.
using Avalonia.Controls;
using MessageBox.Avalonia.Enums;
using MessageBox.Avalonia.Models;
using System.Collections.Generic;

namespace MessageBox.Avalonia.DTO;

public abstract class AbstractMessageBoxParams
{
    public string ContentTitle { get; set; } = "";
    public string ContentHeader { get; set; } = "";
    public string ContentMessage { get; set; } = "";
    public double MinWidth { get; set; }
    public double MinHeight { get; set; }
    public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterOwner;
}

public class MessageBoxStandardParams : AbstractMessageBoxParams
{
    public ButtonEnum ButtonDefinitions { get; set; } = ButtonEnum.Ok;
}

public class MessageBoxCustomParams : AbstractMessageBoxParams
{
    public IEnumerable<ButtonDefinition> ButtonDefinitions { get; set; } = [];
}
