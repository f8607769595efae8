// Stand-in for the MessageBox.Avalonia 2.x API that the program calls: the served version needs
// another Avalonia. It builds a real modal dialog; only the members the windows call are here.
using MessageBox.Avalonia.Base;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;
using MessageBox.Avalonia.Views;
using System.Linq;

namespace MessageBox.Avalonia;

public static class MessageBoxManager
{
    public static IMsBoxWindow<ButtonResult> GetMessageBoxStandardWindow(MessageBoxStandardParams @params) =>
        new MsBoxWindow<ButtonResult>(@params, new[] { ("OK", ButtonResult.Ok) }, ButtonResult.None);

    public static IMsBoxWindow<string?> GetMessageBoxCustomWindow(MessageBoxCustomParams @params) =>
        new MsBoxWindow<string?>(@params, @params.ButtonDefinitions.Select(x => (x.Name, (string?)x.Name)), null);
}
