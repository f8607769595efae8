using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Client_App.Views.ExcelExport.Snk;

/// <summary>
/// Диалог параметров проверки инвентаризаций; результат ShowDialog — true, если нажато «Выгрузить».
/// </summary>
public partial class CheckInventoriesWindow : Window
{
    public CheckInventoriesWindow()
    {
        InitializeComponent();
    }

    private void Ok_Click(object? sender, RoutedEventArgs e) => Close(true);

    private void Cancel_Click(object? sender, RoutedEventArgs e) => Close(false);
}
