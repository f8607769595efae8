/*
 * Code-behind for a maximized window that edits a Form_57VM report: it turns Ctrl-key shortcuts
 * over the data grid into view-model commands and controls how the window closes. Closing is
 * intercepted. The first attempt is cancelled, and if any row's state is not Unchanged the user is
 * asked whether to save. "Да" runs the period-overlap notice, offers to delete empty rows, saves
 * and, when the window was opened from a report window, marks that report's data unchanged. Except
 * on "Отмена" or a dismissed dialog, changes are then discarded, a flag is set and Close runs
 * again, which the flag lets through.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Client_App.Commands;
using Client_App.Commands.AsyncCommands;
using Client_App.ViewModels.Forms.Forms5;
using Microsoft.EntityFrameworkCore;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;
using MessageBox.Avalonia;
using MessageBox.Avalonia.Models;
using Models.DBRealization;
using Models.Forms;
using Models.Interfaces;
using System.Linq;
using Models.Collections;
using Avalonia.Controls.ApplicationLifetimes;
using System;
using System.Threading.Tasks;
using Models.Forms.Form5;
using System.Collections.Generic;

namespace Client_App.Views.Forms.Forms5;

public partial class Form_57 : BaseWindow<Form_57VM>
{
    /// <summary>
    /// Holds the same view model that is assigned to DataContext in both constructors.
    /// </summary>
    private readonly Form_57VM _vm;
    /// <summary>
    /// Set only at the end of OnStandardClosing, just before the window closes itself, so the
    /// Closing event raised by that Close skips the save prompt.
    /// </summary>
    private bool _isCloseConfirmed;
    private bool _isCtrlPressed;
    private bool _cKeyPressed;
    private bool _vKeyPressed;
    private bool _aKeyPressed;

    /// <summary>
    /// Конструктор только для дизайнера
    /// </summary>
    public Form_57()
    {
        // Creates its own view model and shows the window at once; no Closing handler is attached,
        // so closing this instance skips the save dialog.
        InitializeComponent();
        _vm = new Form_57VM();
        DataContext = _vm;
        base.Show();
    }

    /// <summary>
    /// Subscribing OnStandardClosing here is what sends every close of a normally created window
    /// through the save dialog.
    /// </summary>
    public Form_57(Form_57VM vm)
    {
        InitializeComponent();
        DataContext = vm;
        _vm = vm;
        Closing += OnStandardClosing;
    }

    /// <summary>
    /// Loads the XAML first, then maximizes the window.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        WindowState = WindowState.Maximized;
    }

    #region События
    private void CopyExecutorData_Click(object sender, RoutedEventArgs e)
    {
        // A new command is built on every click around the current DataContext, and it runs only
        // if CanExecute(null) allows it.
        NewCopyExecutorDataAsyncCommand command = new NewCopyExecutorDataAsyncCommand((Form_57VM)DataContext);
        
        if (command.CanExecute(null))
        {
            command.Execute(null);
        }
    }

    /// <summary>
    /// Acts only when the view model exists, the "dataGrid" control and its DataContext are found,
    /// the pointer is over that grid and the modifiers are exactly Control, so Ctrl+Shift+key
    /// matches no case.
    /// </summary>
    private void DataGrid_KeyUp(object sender, KeyEventArgs e)
    {
        var vm = DataContext as Form_57VM;
        if (vm is null) return;
        
        var senderd = this.FindControl<DataGrid>("dataGrid");

        if (senderd?.DataContext is null || senderd is null)
        {
            return;
        }

        // The selection is read once before the switch. The I, C, V, D, K and U shortcuts do
        // nothing and leave the event unhandled when it is null or empty.
        var selectedItems = vm.SelectedForms;

        if (senderd.IsPointerOver)
        {
            if (e.KeyModifiers == KeyModifiers.Control)
            {
                switch (e.Key)
                {
                    case Key.A:
                        // A, T, N and O need no selection and always mark the event handled.
                        vm.SelectAll.Execute(null);
                        e.Handled = true;
                        break;
                    
                    case Key.T:
                        vm.AddRow.Execute(null);
                        e.Handled = true;
                        break;
                    
                    case Key.N:
                        vm.AddRows.Execute(null);
                        e.Handled = true;
                        break;

                    case Key.I:
                        if (selectedItems == null || selectedItems.Count <= 0)
                        {
                            break;
                        }
                        // The selected rows are passed as the command parameter, as they are for
                        // copy, paste and delete below.
                        vm.AddRowsIn.Execute(selectedItems);
                        e.Handled = true;
                        break;

                    case Key.C:
                        if (selectedItems == null || selectedItems.Count <= 0)
                        {
                            break;
                        }
                        vm.CopyRows.Execute(selectedItems);
                        e.Handled = true;
                        break;

                    case Key.V:
                        if (selectedItems == null || selectedItems.Count <= 0)
                        {
                            break;
                        }

                        vm.PasteRows.Execute(selectedItems);
                        e.Handled = true;
                        break;

                    case Key.D:
                        if (selectedItems == null || selectedItems.Count <= 0)
                        {
                            break;
                        }

                        vm.DeleteRows.Execute(selectedItems);
                        e.Handled = true;
                        break;
                    
                    case Key.O:
                        vm.SetNumberOrder.Execute(null);
                        e.Handled = true;
                        break;

                    case Key.K:
                        if (selectedItems == null || selectedItems.Count <= 0)
                        {
                            break;
                        }
                        vm.DeleteDataInRows.Execute(selectedItems);
                        e.Handled = true;
                        break;
                    
                    case Key.U:
                        if (selectedItems == null || selectedItems.Count <= 0)
                        {
                            break;
                        }
                        vm.DeleteDataInRows.Execute(selectedItems);
                        e.Handled = true;
                        break;

                        }
                    }
                }
            }
            #endregion

            #region Проверка на дубли отчётов

            /// <summary>
            /// Shows a notice, with no effect on the save that follows, when another report in the
            /// same collection has the same form number, a different Id and an overlapping period.
            /// Forms "1.0" and "2.0" are skipped. If this report's start or end date fails to
            /// parse, nothing is checked. Other reports with unparsable dates are ignored.
            /// </summary>
            private async Task CheckPeriod(Form_57VM vm)
            {
                var window = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                if (vm.Report.FormNum_DB == "1.0" || vm.Report.FormNum_DB == "2.0")
                {
                    return;
                }

                var reps = vm.Reports;
                var reportCollection = reps.Report_Collection;
                var rep = vm.Report;

                if (DateOnly.TryParse(rep.StartPeriod_DB, out var reportStart) && DateOnly.TryParse(rep.EndPeriod_DB, out var reportEnd))
                {
                    foreach (var currentReport in reportCollection.Where(x => x.FormNum_DB == rep.FormNum_DB && x.Id != rep.Id))
                    {
                        if (DateOnly.TryParse(currentReport.StartPeriod_DB, out var currentStart) && DateOnly.TryParse(currentReport.EndPeriod_DB, out var currentEnd))
                        {
                            // The overlap test is strict. 01.01–31.03 against 01.03–30.06 overlaps
                            // because 01.01 < 30.06 and 31.03 > 01.03. 01.01–31.03 against
                            // 31.03–30.06 does not, because 31.03 > 31.03 is false, so a shared
                            // boundary day is allowed.
                            if (reportStart < currentEnd && reportEnd > currentStart)
                            {
                                // The dialog runs on the UI thread at Send priority and is
                                // awaited, so the save continues only after the user closes it.
                                await Dispatcher.UIThread.InvokeAsync(async () =>
                                {
                                    MessageBoxStandardParams message = new MessageBoxStandardParams()
                                    {
                                        ButtonDefinitions = ButtonEnum.Ok,
                                        ContentTitle = "Пересечение",
                                        ContentHeader = "Уведомление",
                                        ContentMessage = $"У организации {reps.Master_DB.RegNoRep.Value}_{reps.Master_DB.OkpoRep.Value} {Environment.NewLine}присутствует отчёт по форме {currentReport.FormNum_DB} {currentReport.StartPeriod_DB}-{currentReport.EndPeriod_DB}{Environment.NewLine}пересекающийся с введённым периодом {rep.StartPeriod_DB}-{rep.EndPeriod_DB}.",
                                        MinWidth = 450,
                                        MinHeight = 170,
                                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                    };

                                    return await MessageBoxManager.GetMessageBoxStandardWindow(message).ShowDialog(this);
                                }, DispatcherPriority.Send);

                                // Stops at the first overlapping report, so at most one notice is
                                // shown.
                                return;
                            }
                        }
                    }
                }
            }
                #endregion

            #region Удаление пустых строк

            /// <summary>
            /// Treats a row as empty when all seven text fields checked below are null or
            /// whitespace. If any such rows exist, it asks whether to delete them, then removes
            /// them, renumbers the rows after them and saves through a new DBModel.
            /// </summary>
            private async Task RemoveEmptyForms(Form_57VM vm)
            {
                var window = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                var formToDeleteList = new List<Models.Forms.Form>();

                foreach (var item in vm.Report[vm.FormType].ToList<Form57>())
                {
                    if (string.IsNullOrWhiteSpace(item.RegNo_DB) &&
                        string.IsNullOrWhiteSpace(item.OKPO_DB) &&
                        string.IsNullOrWhiteSpace(item.Name_DB) &&
                        string.IsNullOrWhiteSpace(item.Recognizance_DB) &&
                        string.IsNullOrWhiteSpace(item.License_DB) &&
                        string.IsNullOrWhiteSpace(item.Practice_DB) &&
                        string.IsNullOrWhiteSpace(item.Note_DB))
                    {
                        formToDeleteList.Add(item);
                    }
                }

                if (formToDeleteList.Count != 0)
                {
                    // Rows are removed only when the pressed button's name equals "Да"; any other
                    // result leaves them in place.
                    if (await Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            MessageBoxCustomParams messageBoxCustomWindowParams = new MessageBoxCustomParams
                            {
                                ButtonDefinitions = new[]
                                {  
                                new ButtonDefinition { Name = "Да"},
                                new ButtonDefinition { Name = "Нет"}
                                 },

                                ContentTitle = "Сохранение изменений",
                                ContentHeader = "Уведомление",
                                ContentMessage = $"В форме {vm.FormType} присутствуют пустые строчки.{Environment.NewLine}Вы хотите их удалить?",
                                MinWidth = 400,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };

                            return await MessageBoxManager.GetMessageBoxCustomWindow(messageBoxCustomWindowParams).ShowDialog(this);
                        }, DispatcherPriority.Send) == "Да")
                    {
                        var db = new DBModel(StaticConfiguration.DBPath);
                        try
                        {
                            foreach (var item in formToDeleteList)
                            {
                                // Rows are taken out of the report's Rows collection before
                                // sorting, so they drop out of the renumbering below.
                                vm.Report.Rows.Remove(item);
                            }

                            // Находим минимальный Order
                            var minItem = formToDeleteList.Min(x => x.Order);

                            // Sorting first lets the loop below hand out numbers in row order.
                            await vm.Report.SortAsync(); // Пересортируем наши строчки

                            // Rows whose Order is greater than the smallest removed Order get
                            // consecutive numbers starting at that Order. With Orders 1 to 5 and
                            // rows 2 and 4 removed, rows 3 and 5 become 2 and 3, and row 1 keeps
                            // its number.
                            foreach (var item in vm.Report.Rows.GetEnumerable().Where(x => ((INumberInOrder)x).Order > minItem).Select(x => (Form)x).ToArray()) // Перестраиваем нумерацию
                            {
                                item.NumberInOrder_DB = (int)minItem;
                                // Raises a change notification on each renumbered cell so the grid
                                // shows the new value.
                                item.NumberInOrder.OnPropertyChanged("RemoveEmptyForms");
                                minItem++;
                            }
                            
                            await db.SaveChangesAsync();
                        }
                        finally
                        {
                            // The context is disposed even if removal, sorting or saving throws.
                            if (db is not null)
                                await db.DisposeAsync();
                        }
                    }
                }
            }
                #endregion
    
    #region Закрытие окна

    /// <summary>
    /// Сохранение формы при закрытии окна.
    /// </summary>
    private async void OnStandardClosing(object? sender, System.ComponentModel.CancelEventArgs args)
    {
        // The second pass, triggered by Close() below, returns here and lets the window close.
        if (_isCloseConfirmed) return;
        // Cancel must be set before the first await, because this async void handler returns to
        // the caller at that point, and any later assignment would come too late to stop the
        // close.
        args.Cancel = true;

        var vm = (Form_57VM)DataContext;
        // With no modified rows the dialog is skipped and the code goes straight to discarding and
        // closing.
        if (vm.Report.Rows.GetEnumerable().Any(x => x.State != EntityState.Unchanged))
        {
            MessageBoxCustomParams messageBoxCustomParams = new()
            {
                ButtonDefinitions = new[]
                {
                    new ButtonDefinition { Name = "Да" },
                    new ButtonDefinition { Name = "Нет" },
                    new ButtonDefinition { Name = "Отмена" },
                },
                ContentTitle = "Сохранение изменений",
                ContentHeader = "Уведомление",
                ContentMessage = $"Сохранить форму {vm.FormType}?",
                MinWidth = 400,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var result = await MessageBoxManager.GetMessageBoxCustomWindow(messageBoxCustomParams).ShowDialog(this);
            if (result == "Да")
            {
                // The overlap check comes before the empty-row prompt and the save, so both
                // dialogs appear before anything is written.
                await CheckPeriod(vm);
                await RemoveEmptyForms(vm);
                await vm.SaveReport();
                if (vm.IsDocumentOpenedFromReportWindow)
                {
                    // Looks up this report in the owning window's collection by Id and clears its
                    // change marks, so that window does not see it as modified; a missing entry is
                    // skipped through ?.
                    vm.ReportWindow.Reports.Collection.GetById(vm.Report.GetId)?.MarkedAllDataAsUnchanged();
                }
            }
            else if (result != "Нет")
            {
                // "Отмена", or a dialog closed without a button, keeps the window open because
                // Cancel is already true.
                return;
            }
        }

        // Reached after a save, after "Нет", or when nothing was modified.
        await vm.DiscardChanges();
        _isCloseConfirmed = true;
        // Calling Close raises Closing again, and the flag set just above lets that pass through.
        Close();
    }

    #endregion
}
