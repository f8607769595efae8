using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using System.Linq;

namespace Client_App.Views.ExcelExport.Snk;

/// <summary>
/// Диалог параметров проверки инвентаризаций; результат ShowDialog — true, если нажато «Выгрузить»
/// и в каждом поле целое число.
/// </summary>
public partial class CheckInventoriesWindow : Window
{
    public CheckInventoriesWindow()
    {
        InitializeComponent();
    }

    private void Ok_Click(object? sender, RoutedEventArgs e)
    {
        if (this.GetLogicalDescendants().OfType<TextBox>().All(x => int.TryParse(x.Text, out _))) Close(true);
    }

    private void Cancel_Click(object? sender, RoutedEventArgs e) => Close(false);
}
