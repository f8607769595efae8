/*
 * Avalonia user control whose constructor loads its paired XAML markup to build the view.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Client_App.Views.MainWindowTabs;

public partial class Forms4TabControl : UserControl
{
    public Forms4TabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
