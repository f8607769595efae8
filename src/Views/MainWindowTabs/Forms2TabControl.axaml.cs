/*
 * Code-behind that turns user gestures in this tab into view-model commands: a double tap on the
 * report grid opens a report, and the import and export clicks go to commands on the main window
 * view model. Each handler runs only when DataContext has the expected view model type; otherwise
 * it does nothing.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Client_App.ViewModels.MainWindowTabs;
using DynamicData.Kernel;

namespace Client_App.Views.MainWindowTabs;

public partial class Forms2TabControl : UserControl
{
    public Forms2TabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void ReportGrid_DoubleTapped(object? sender, TappedEventArgs e)
    {
        // The double tap accepts any BaseTabControlVM, while the click handlers below need a
        // Forms2TabControlVM.
        if (DataContext is BaseTabControlVM viewModel)
        {
            viewModel.OpenReport.Execute(null);
        }
    }

    // Импорт РАО
    private void ImportRaodb_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is Forms2TabControlVM F2VM)
        {
   // The string "Selected" is passed as the command parameter, the same as in the Excel import
   // handler.
   F2VM.MainWindowVM.ImportRaodb.Execute("Selected");
        }
    }

    // Импорт Excel
    private void ImportExcel_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is Forms2TabControlVM F2VM)
        {
            F2VM.MainWindowVM.ImportExcel.Execute("Selected");
    }
    }

    // Экспорт анализа на Excel
    private void ExportExcelAnalysis_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is Forms2TabControlVM F2VM)
        {
            // The selected report from the tab's view model is passed as the command parameter,
            // the same as in the print export.
            F2VM.MainWindowVM.ExcelExportFormAnalysis.Execute(F2VM.SelectedReport);
        }
    }

    // Экспорт печатной формы на Excel
    private void ExportExcelPrint_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is Forms2TabControlVM F2VM)
        {
            F2VM.MainWindowVM.ExcelExportFormPrint.Execute(F2VM.SelectedReport);
        }
    }
}
