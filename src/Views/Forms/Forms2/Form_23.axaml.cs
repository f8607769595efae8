/*
 * A maximized window for editing a report's rows in a data grid bound to a Form_23VM. Key-down
 * only records which of Ctrl, C, V and A are held; key-up turns Ctrl chords over the grid into
 * view-model commands. Closing is cancelled the first time. If any row has unsaved changes, the
 * user is asked whether to save. Saving runs the period-overlap warning, offers to delete empty
 * rows and renumber the rest, then saves and closes again with a flag set so the second close goes
 * through.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Client_App.Commands.AsyncCommands;
using Client_App.ViewModels.Forms.Forms2;
using Client_App.Views.Forms.Forms2;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;
using MessageBox.Avalonia.Models;
using MessageBox.Avalonia.Views;
using Microsoft.EntityFrameworkCore;
using Models.Collections;
using Models.DBRealization;
using Models.Forms;
using Models.Forms.Form2;
using Models.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Models;
using System;
using System.Linq;
using Avalonia.Controls.ApplicationLifetimes;

namespace Client_App.Views.Forms.Forms2
{
    public partial class Form_23 : BaseWindow<Form_23VM>
    {
        private readonly Form_23VM _vm;
        /// <summary>
        /// Set to true just before the window calls Close() itself, so the re-raised Closing event
        /// is let through instead of prompting again.
        /// </summary>
        private bool _isCloseConfirmed = false;
        protected override bool IsFullScreenWindow => true;
        /// <summary>
        /// Set by DataGrid_KeyDown and cleared by DataGrid_KeyUp, so a chord can fire on whichever
        /// of its keys is released first.
        /// </summary>
        private bool _isCtrlPressed = false;
        private bool _cKeyPressed = false;
        private bool _vKeyPressed = false;
        private bool _aKeyPressed = false;

        /// <summary>
        /// Creates its own view model and shows itself at once. It attaches no Closing handler, so
        /// closing this instance skips the save prompt.
        /// </summary>
        public Form_23()
        {
            InitializeComponent();

            _vm = new();
            DataContext = _vm;

            Show();
        }

        /// <summary>
        /// Does not call Show; the caller decides how to show the window. Only this constructor
        /// hooks up the unsaved-changes prompt.
        /// </summary>
        public Form_23(Form_23VM vm)
        {
            InitializeComponent();
            DataContext = vm;
            _vm = vm;
            this.Closing += OnStandardClosing;
        }

        /// <summary>
        /// Loads the XAML, attaches the Avalonia dev tools and starts maximized.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            this.AttachDevTools();
            this.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// A new command is built on every click from the current DataContext, and it runs only if
        /// CanExecute(null) allows it.
        /// </summary>
        private void CopyExecutorData_Click(object sender, RoutedEventArgs e)
        {
            var command = new NewCopyExecutorDataAsyncCommand((Form_23VM)this.DataContext);
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Only records held keys; every command runs on key-up in DataGrid_KeyUp.
        /// </summary>
        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    _isCtrlPressed = true;
                    break;
                case Key.C:
                    _cKeyPressed = true;
                    break;
                case Key.V:
                    _vKeyPressed = true;
                    break;
                case Key.A:
                    _aKeyPressed = true;
                    break;
            }
        }

        private void DataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (DataContext is not Form_23VM vm) return;

            // The grid is looked up by its XAML name "dataGrid"; if it is missing or has no
            // DataContext, no shortcut runs.
            var dataGrid = this.FindControl<DataGrid>("dataGrid");
            if (dataGrid?.DataContext == null || dataGrid == null) return;

            var selectedRows = vm.SelectedForms;

            // Shortcuts work only while Ctrl is held and the pointer is over the grid. The Ctrl
            // flag is cleared when Ctrl itself is released (anywhere) or a copy, paste or
            // select-all runs; a letter's flag, also when that letter is released.
            if (dataGrid.IsPointerOver && _isCtrlPressed)
            {
                // While a cell is being edited, C, V and A skip these branches and reach the
                // switch below, which has no case for them. They are left unhandled there.
                if (!vm.DataGridIsEditing)
                {
                    // Checking the flag as well as e.Key makes release order irrelevant. Hold
                    // Ctrl, press C, then release Ctrl first: the key-up carries LeftCtrl, but
                    // _cKeyPressed is still true, so the copy runs. Both flags are then cleared,
                    // so releasing C afterwards does not copy again.
                    if (_cKeyPressed || e.Key == Key.C)
                    {
                        _isCtrlPressed = false;
                        _cKeyPressed = false;
                        // The flags are cleared even when nothing is selected, so the chord is
                        // consumed without a copy.
                        if (selectedRows != null && selectedRows.Count > 0)
                        {
                            vm.CopyRows.Execute(selectedRows);
                            e.Handled = true;
                        }

                        return;
                    }

                    if (_vKeyPressed || e.Key == Key.V)
                    {
                        _isCtrlPressed = false;
                        _vKeyPressed = false;
                        if (selectedRows != null && selectedRows.Count > 0)
                        {
                            vm.PasteRows.Execute(selectedRows);
                            e.Handled = true;
                        }

                        return;
                    }

                    if (_aKeyPressed || e.Key == Key.A)
                    {
                        _isCtrlPressed = false;
                        _aKeyPressed = false;
                        // Select-all needs no selection and always marks the event handled.
                        vm.SelectAll.Execute(null);
                        e.Handled = true;
                        return;
                    }
                }

                // These letters act on their own key-up and are not tracked by flags.
                // _isCtrlPressed stays true after them, so holding Ctrl and tapping T twice adds
                // two rows.
                switch (e.Key)
                {
                    case Key.T:
                        vm.AddRow.Execute(null);
                        e.Handled = true;
                        break;

                    case Key.N:
                        vm.AddRows.Execute(null);
                        e.Handled = true;
                        break;

                    case Key.I:
                        if (selectedRows != null && selectedRows.Count > 0)
                        {
                            vm.AddRowsIn.Execute(selectedRows);
                            e.Handled = true;
                        }
                        break;

                    case Key.D:
                        if (selectedRows != null && selectedRows.Count > 0)
                        {
                            vm.DeleteRows.Execute(selectedRows);
                            e.Handled = true;
                        }
                        break;

                    case Key.O:
                        vm.SetNumberOrder.Execute(null);
                        e.Handled = true;
                        break;

                    case Key.K:
                        // K, P, E and Y pass selectedRows without checking it for null or empty,
                        // unlike I, D and U.
                        vm.CopyPasName.Execute(selectedRows);
                        e.Handled = true;
                        break;

                    case Key.P:
                        vm.OpenPas.Execute(selectedRows);
                        e.Handled = true;
                        break;

                    case Key.J:

                        // J works on the single SelectedForm rather than the selection list.
                        if (vm.SelectedForm != null)
                        {
                            vm.SourceTransmission.Execute(vm.SelectedForm);
                            e.Handled = true;
                        }

                        break;

                    case Key.E:
                        vm.ExcelExportSourceMovementHistory.Execute(selectedRows);
                        e.Handled = true;
                        break;

                    case Key.Y:
                        vm.CategoryCalculationFromReport.Execute(selectedRows);
                        e.Handled = true;
                        break;

                    case Key.U:
                        if (selectedRows != null && selectedRows.Count > 0)
                        {
                            vm.DeleteDataInRows.Execute(selectedRows);
                            e.Handled = true;
                        }
                        break;

                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                        _isCtrlPressed = false;
                        break;

                    default:
                        break;
                }
            }

            // This runs whether or not the pointer is over the grid, so releasing keys anywhere
            // resets the flags.
            if (e.Key is Key.LeftCtrl or Key.RightCtrl) _isCtrlPressed = false;
            if (e.Key == Key.C) _cKeyPressed = false;
            if (e.Key == Key.V) _vKeyPressed = false;
            if (e.Key == Key.A) _aKeyPressed = false;
        }

        /// <summary>
        /// The handler is async void, so args.Cancel must be set before the first await. The window
        /// stays open, and Close() is called again once the user has decided.
        /// </summary>
        private async void OnStandardClosing(object? sender, System.ComponentModel.CancelEventArgs args)
        {
            if (!_isCloseConfirmed)
            {
                args.Cancel = true;

                var classicDesktopLifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                var vm = (Form_23VM)DataContext;
                // The prompt appears only if some row's EntityState is not Unchanged; otherwise it
                // falls straight through to discard and close.
                if (vm.Report.Rows.GetEnumerable().Where(x => x.State != EntityState.Unchanged).Any())
                {
                    MessageBox.Avalonia.DTO.MessageBoxCustomParams messageBoxCustomParams = new()
                    {
                        ButtonDefinitions = new[]
                        {
                            new ButtonDefinition{Name = "Да"},
                            new ButtonDefinition{Name = "Нет"},
                            new ButtonDefinition{Name = "Отмена"},
                        },
                        ContentTitle = "Сохранение изменений",
                        ContentHeader = "Уведомление",
                        ContentMessage = $"Сохранить форму {vm.FormType}?",
                        MinWidth = 400,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    var customWindow = MessageBox.Avalonia.MessageBoxManager.GetMessageBoxCustomWindow(messageBoxCustomParams);
                    // ShowDialog returns the clicked button's name. Closing the dialog without a
                    // button gives a value that is neither "Да" nor "Нет", so the window stays
                    // open like "Отмена".
                    var result = await customWindow.ShowDialog(this);
                    if (result == "Да")
                    {
                        // The overlap check only shows a warning and does not stop the save. Empty
                        // rows are removed before SaveReport, so their removal is part of what
                        // gets saved.
                        await CheckPeriod(vm);
                        await RemoveEmptyForms(vm);
                        await vm.SaveReport();
                        _isCloseConfirmed = true;

                        if(vm.IsDocumentOpenedFromReportWindow)
                        {

                            // Marks the matching report in the owning report window as unchanged,
                            // so that window does not treat it as modified after this save.
                            vm.ReportWindow.Reports.Collection.GetById(vm.Report.GetId).MarkedAllDataAsUnchanged();
                        }
                        // Close() re-raises Closing; with _isCloseConfirmed now true, the handler
                        // does nothing.
                        Close();
                    }
                    else
                    {
                        if (result != "Нет")
                        {
                            return;
                        }
                    }
                }

                // Reached on "Нет", when no row changed, and also after the "Да" branch has
                // finished its save and Close().
                await vm.DiscardChanges();
                _isCloseConfirmed = true;
                Close();
            }
        }
        /// <summary>
        /// Warns when another report of the same form number in the same collection has an
        /// overlapping period. Form numbers "1.0" and "2.0" are skipped, and so is any report whose
        /// dates do not parse as DateOnly. The test is strict, so shared endpoints pass:
        /// 01.01–31.03 against 31.03–30.06 gives repEnd &gt; curRepStart false, so no warning. Only
        /// the first overlap found is reported.
        /// </summary>
        private async Task CheckPeriod(Form_23VM vm)
        {
            var classicDesktopLifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            if (vm.Report.FormNum_DB == "1.0" || vm.Report.FormNum_DB == "2.0") return;
            var reps = vm.Reports;
            var reports = reps.Report_Collection;
            var rep = vm.Report;
            if (DateOnly.TryParse(rep.StartPeriod_DB, out DateOnly repStart) && DateOnly.TryParse(rep.EndPeriod_DB, out DateOnly repEnd))
            {
                // The current report is excluded by Id so it is not compared with itself.
                foreach (var currentReport in reports.Where(x => x.FormNum_DB == rep.FormNum_DB && x.Id != rep.Id))
                {
                    if (DateOnly.TryParse(currentReport.StartPeriod_DB, out DateOnly curRepStart) && DateOnly.TryParse(currentReport.EndPeriod_DB, out DateOnly curRepEnd))
                    {
                        if (repStart < curRepEnd && repEnd > curRepStart)
                        {
                            MessageBox.Avalonia.DTO.MessageBoxStandardParams messageBoxStandardParams = new()
                            {
                                ButtonDefinitions = MessageBox.Avalonia.Enums.ButtonEnum.Ok,
                                ContentTitle = "Пересечение",
                                ContentHeader = "Уведомление",
                                ContentMessage = $"У организации {reps.Master_DB.RegNoRep.Value}_{reps.Master_DB.OkpoRep.Value} " +
                                $"{Environment.NewLine}присутствует отчёт по форме {currentReport.FormNum_DB} {currentReport.StartPeriod_DB}-{currentReport.EndPeriod_DB}" +
                                $"{Environment.NewLine}пересекающийся с введённым периодом {rep.StartPeriod_DB}-{rep.EndPeriod_DB}.",
                                MinWidth = 450,
                                MinHeight = 170,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };
                            // The dialog is shown on the UI thread and awaited before returning,
                            // so the save waits for the user to dismiss it.
                            await Dispatcher.UIThread.InvokeAsync(async () => await MessageBox.Avalonia.MessageBoxManager.GetMessageBoxStandardWindow(messageBoxStandardParams).ShowDialog(this));
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A row counts as empty when every listed text field is null or whitespace. If the user
        /// agrees, empty rows are removed and the later rows are renumbered to close the gaps.
        /// </summary>
        private async Task RemoveEmptyForms(Form_23VM vm)
        {
            var classicDesktopLifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            List<Form> formToDeleteList = new List<Form>();
            // ToList takes a snapshot, so rows can be removed afterwards without changing the
            // sequence being scanned.
            foreach (Form23 form in vm.Report[vm.FormType].ToList())
            {
                if (string.IsNullOrWhiteSpace(form.StoragePlaceName_DB) &&
                    string.IsNullOrWhiteSpace(form.StoragePlaceCode_DB) &&
                    string.IsNullOrWhiteSpace(form.ProjectVolume_DB) &&
                    string.IsNullOrWhiteSpace(form.CodeRAO_DB) &&
                    string.IsNullOrWhiteSpace(form.Volume_DB) &&
                    string.IsNullOrWhiteSpace(form.CodeRAO_DB) &&
                    string.IsNullOrWhiteSpace(form.Mass_DB) &&
                    string.IsNullOrWhiteSpace(form.QuantityOZIII_DB) &&
                    string.IsNullOrWhiteSpace(form.ExpirationDate_DB) &&
                    string.IsNullOrWhiteSpace(form.DocumentName_DB))
                {
                    formToDeleteList.Add(form);
                }
            }

            if (formToDeleteList.Count != 0)
            {
                MessageBox.Avalonia.DTO.MessageBoxCustomParams messageBoxCustomParams = new()
                {
                    ButtonDefinitions = new[]
                                {
                                    new ButtonDefinition{Name = "Да"},
                                    new ButtonDefinition{Name = "Нет"},
                                },
                    ContentTitle = "Сохранение изменений",
                    ContentHeader = "Уведомление",
                    ContentMessage = $"В форме {vm.FormType} присутствуют пустые строчки.{Environment.NewLine}Вы хотите их удалить?",
                    MinWidth = 400,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var result = await Dispatcher.UIThread.InvokeAsync(async () => await MessageBox.Avalonia.MessageBoxManager.GetMessageBoxCustomWindow(messageBoxCustomParams).ShowDialog(this));
                if (result == "Да")
                {
                    // The context is disposed when the method returns, because of await using.
                    await using DBModel db = new DBModel(StaticConfiguration.DBPath);

                    foreach (Form? item in formToDeleteList)
                    {
                        vm.Report.Rows.Remove(item);
                    }

                    // Example: rows with Order 1 to 5, and 2 and 4 are empty. minItem is 2; after
                    // sorting, the rows with Order 3 and 5 get NumberInOrder_DB 2 and 3, and row 1
                    // keeps its number.
                    var minItem = formToDeleteList.Min(x => x.Order);
                    await vm.Report.SortAsync();
                    foreach (var form in vm.Report.Rows.GetEnumerable().Where(x => x.Order > minItem).Select(x => (Form)x).ToArray())
                    {
                        form.NumberInOrder_DB = (int)minItem;
                        // Raises a property-changed notification on NumberInOrder after the stored
                        // value is written directly.
                        form.NumberInOrder.OnPropertyChanged("RemoveEmptyForms");
                        minItem++;
                    }

                    await db.SaveChangesAsync();
                }
            }
        }
    }
}
