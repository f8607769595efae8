/*
 * Code-behind of the main window: its constructor loads the window's markup.
 */
using Avalonia.Controls;

namespace Client_App.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
