/*
 * Forwards user actions on this tab to view-model commands: a double tap opens a report, and the
 * import and export buttons run commands on the main window view model. Each handler does nothing
 * unless DataContext has the expected type.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Client_App.ViewModels.MainWindowTabs;

namespace Client_App.Views.MainWindowTabs;

public partial class Forms1TabControl : UserControl
{
    #region ctor
    public Forms1TabControl()
    {
        InitializeComponent();
    }
    #endregion

    #region ForPanelRight

    /// <summary>
    /// Matches the base view model type, so any tab view model deriving from it handles the double
    /// tap.
    /// </summary>
    private void ReportGrid_DoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is BaseTabControlVM viewModel)
        {
            viewModel.OpenReport.Execute(null);
        }
    }
    private void ImportRaodb_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is Forms1TabControlVM viewModel)
        {
            // The "Selected" string is the command parameter; the command decides its meaning.
            viewModel.MainWindowVM.ImportRaodb.Execute("Selected");
        }
    }
    private void ImportExcel_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is Forms1TabControlVM viewModel)
        {
            viewModel.MainWindowVM.ImportExcel.Execute("Selected");
        }
    }

    private void ExportExcelAnalysis_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is Forms1TabControlVM viewModel)
        {
            // The report selected on this tab is passed as the command parameter.
            viewModel.MainWindowVM.ExcelExportFormAnalysis.Execute(viewModel.SelectedReport);
        }
    }

    private void ExportExcelPrint_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is Forms1TabControlVM viewModel)
        {
            viewModel.MainWindowVM.ExcelExportFormPrint.Execute(viewModel.SelectedReport);
        }
    }
    #endregion
}
