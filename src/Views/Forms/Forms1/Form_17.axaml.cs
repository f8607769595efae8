/*
 * Full-screen window where the rows of one report are edited in a data grid whose 33 numbered
 * column headers are built in code and whose Ctrl shortcuts run view-model commands. Closing is
 * intercepted: the first close is cancelled and, if any row has unsaved state, the user is asked
 * whether to save. Saving runs CheckPeriod (warns about period overlap with same-form reports),
 * then RemoveEmptyForms (offers to drop blank rows and renumber the rest), then the view model's
 * save. Changes are then discarded, a flag is set and Close is called again so the handler lets it
 * through.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Client_App.Commands.AsyncCommands;
using Client_App.ViewModels.Forms.Forms1;
using Microsoft.EntityFrameworkCore;
using MessageBox.Avalonia;
using MessageBox.Avalonia.Enums;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Models;
using Models;
using Models.Collections;
using Models.DBRealization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Views.Forms.Forms1
{
    public partial class Form_17 : BaseWindow<Form_17VM>
    {
        protected override bool IsFullScreenWindow { get { return true; } }

        /// <summary>
        /// Creates its own view model and shows itself at once; it does not subscribe to Closing,
        /// so this window closes without the save prompt.
        /// </summary>
        public Form_17()
        {
            InitializeComponent();
            DataContext = new Form_17VM();
            Show();
        }

        /// <summary>
        /// Used with a prepared view model; the caller must show the window. Only this constructor
        /// hooks OnStandardClosing, which drives the save-on-close flow.
        /// </summary>
        public Form_17(Form_17VM vm)
        {
            InitializeComponent();
            DataContext = vm;
            Closing += OnStandardClosing;
        }

        /// <summary>
        /// The null-forgiving FindControl assumes the XAML defines a control named "dataGrid";
        /// without it Columns.Add throws. Columns are appended after the XAML-defined ones, one per
        /// header from CreateHeaderTemplates.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);

            WindowState = WindowState.Maximized;

            // Графы 1–33 таблицы.
            DataGrid dataGrid = this.FindControl<DataGrid>("dataGrid")!;
            foreach (Border header in CreateHeaderTemplates())
            {
                dataGrid.Columns.Add(new DataGridTemplateColumn { Header = header });
            }
        }

        /// <summary>
        /// Копирование информации о составителе.
        /// </summary>
        private void CopyExecutorData_Click(object sender, RoutedEventArgs e)
        {
            // A new command is built on each click around the current DataContext; the cast throws
            // if DataContext is not a Form_17VM. Execute is called without awaiting, so the
            // handler returns before an async command finishes.
            NewCopyExecutorDataAsyncCommand command = new NewCopyExecutorDataAsyncCommand((Form_17VM)DataContext);

            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Shortcuts fire only while the pointer is over the grid and the modifiers are exactly
        /// Control, so Ctrl+Shift+A does not match. Commands that act on a selection run only when
        /// SelectedForms is non-empty; otherwise the key stays unhandled.
        /// </summary>
        private void DataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (DataContext is not Form_17VM vm)
                return;

            DataGrid? dataGrid = this.FindControl<DataGrid>("dataGrid");
            
            // The first operand already covers a null dataGrid, so the grid is also skipped when
            // its DataContext is null.
            if (dataGrid?.DataContext == null || dataGrid == null)
                return;

            var selectedForms = vm.SelectedForms;

            if (dataGrid.IsPointerOver && e.KeyModifiers == KeyModifiers.Control)
            {
                switch (e.Key)
                {
                    case Key.A: //выделение всех записей
                        vm.SelectAll.Execute(null);
                        e.Handled = true;
                        break;
                    case Key.T: //добавление формы
                        vm.AddRow.Execute(null);
                        e.Handled = true;
                        break;
                    case Key.N: //добавление строки
                        vm.AddRows.Execute(null);
                        e.Handled = true;
                        break;
                    case Key.I: //добавление строки вставкой
                        if (selectedForms != null && selectedForms.Count > 0)
                        {
                            vm.AddRowsIn.Execute(selectedForms);
                            e.Handled = true;
                        }
                        break;
                    case Key.D: //удаление выделенных строк
                        if (selectedForms != null && selectedForms.Count > 0)
                        {
                            vm.DeleteRows.Execute(selectedForms);
                            e.Handled = true;
                        }
                        break;
                    case Key.O: //перенумерация
                        vm.SetNumberOrder.Execute(null);
                        e.Handled = true;
                        break;
                    case Key.U: //отчистка выделенных строк
                        if (selectedForms != null && selectedForms.Count > 0)
                        {
                            vm.DeleteDataInRows.Execute(selectedForms);
                            e.Handled = true;
                        }
                        break;
                }

                // Row copy and paste run only when the grid is not editing a cell; during editing
                // Ctrl+C and Ctrl+V are not handled here.
                if (vm.DataGridIsEditing)
                    return;

                switch (e.Key)
                {
                    case Key.C: //копирование строк
                        if (selectedForms != null && selectedForms.Count > 0)
                        {
                            vm.CopyRows.Execute(selectedForms);
                            e.Handled = true;
                        }
                        break;
                    case Key.V: //вставка строк
                        if (selectedForms != null && selectedForms.Count > 0)
                        {
                            vm.PasteRows.Execute(selectedForms);
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Проверка совпадения периодов 1_2020 
        /// </summary>
        private async Task CheckPeriod(Form_17VM vm)
        {
            IClassicDesktopStyleApplicationLifetime? desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

            // Reports whose form number is "1.0" or "2.0" are not checked at all.
            if (vm.Report.FormNum_DB == "1.0" || vm.Report.FormNum_DB == "2.0") // пропускаем проверку для 1 и 2 форм
                return;

            Reports reps = vm.Reports;
            ObservableCollectionWithItemPropertyChanged<Report> repCollection = reps.Report_Collection;
            Report rep = vm.Report;

            // Both dates are parsed with DateOnly.TryParse under the current culture; if either
            // fails to parse, no check is made and no message is shown.
            if (DateOnly.TryParse(rep.StartPeriod_DB, out DateOnly startPeriod) && DateOnly.TryParse(rep.EndPeriod_DB, out DateOnly endPeriod))
            {
                // Compared only against other reports of the same form number; the report itself
                // is excluded by Id.
                foreach (Report currentReport in repCollection.Where(x => x.FormNum_DB == rep.FormNum_DB && x.Id != rep.Id))
                {
                    if (DateOnly.TryParse(currentReport.StartPeriod_DB, out DateOnly currentStart)
                        && DateOnly.TryParse(currentReport.EndPeriod_DB, out DateOnly currentEnd))
                    {
                        // Strict comparison means periods that only touch at an end date do not
                        // count. Example: this report 31.03.2020–30.06.2020 against
                        // 01.01.2020–31.03.2020 gives 31.03 < 31.03 false, no warning; against
                        // 01.01.2020–01.04.2020 it gives 31.03 < 01.04 and 30.06 > 01.01, so the
                        // warning is shown.
                        if (startPeriod < currentEnd && endPeriod > currentStart)
                        {
                            MessageBoxStandardParams messageBoxStandardParams = new MessageBoxStandardParams
                            {
                                ButtonDefinitions = ButtonEnum.Ok,
                                ContentTitle = "Пересечение",
                                ContentHeader = "Уведомление",
                                ContentMessage = $"У организации {reps.Master_DB.RegNoRep.Value}_{reps.Master_DB.OkpoRep.Value} {Environment.NewLine}" +
                                $"присутствует отчёт по форме {currentReport.FormNum_DB} " +
                                $"{currentReport.StartPeriod_DB}-{currentReport.EndPeriod_DB}" +
                                $"{Environment.NewLine}" +
                                $"пересекающийся с введённым периодом {rep.StartPeriod_DB}-{rep.EndPeriod_DB}.",
                                MinWidth = 450,
                                MinHeight = 170,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };

                            // The dialog is shown on the UI thread and owned by this window;
                            // awaiting it keeps the closing flow paused until the user presses OK.
                            await Dispatcher.UIThread.InvokeAsync(async () =>
                            {
                                await MessageBoxManager
                                            .GetMessageBoxStandardWindow(messageBoxStandardParams)
                                            .ShowDialog(this);
                            }, DispatcherPriority.Normal);

                            // Only the first overlapping report is reported. The warning does not
                            // block saving: the closing handler continues to RemoveEmptyForms and
                            // SaveReport.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Удаление пустых форм из коллекции Rows.
        /// </summary>
        private async Task RemoveEmptyForms(Form_17VM vm)
        {
            IClassicDesktopStyleApplicationLifetime? desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

            List<Models.Forms.Form> formToDeleteList = [];

            // Iterates over a ToList snapshot of the rows for vm.FormType, and each item is cast
            // to Form17, so a row of another type throws InvalidCastException.
            foreach (Models.Forms.Form1.Form17 form in vm.Report[vm.FormType].ToList())
            {
                // A row counts as empty only when every listed text field is null or whitespace
                // and DocumentVid_DB is null; one filled field keeps the row.
                if (string.IsNullOrWhiteSpace(form.OperationCode_DB) &&
                    string.IsNullOrWhiteSpace(form.OperationDate_DB) &&

                    string.IsNullOrWhiteSpace(form.PackName_DB) &&
                    string.IsNullOrWhiteSpace(form.PackType_DB) &&
                    string.IsNullOrWhiteSpace(form.PackFactoryNumber_DB) &&
                    string.IsNullOrWhiteSpace(form.PackNumber_DB) &&
                    string.IsNullOrWhiteSpace(form.FormingDate_DB) &&
                    string.IsNullOrWhiteSpace(form.PassportNumber_DB) &&
                    string.IsNullOrWhiteSpace(form.Volume_DB) &&
                    string.IsNullOrWhiteSpace(form.Mass_DB) &&
                    string.IsNullOrWhiteSpace(form.Radionuclids_DB) &&
                    string.IsNullOrWhiteSpace(form.SpecificActivity_DB) &&

                    form.DocumentVid_DB == null &&
                    string.IsNullOrWhiteSpace(form.DocumentNumber_DB) &&
                    string.IsNullOrWhiteSpace(form.DocumentDate_DB) &&
                    string.IsNullOrWhiteSpace(form.ProviderOrRecieverOKPO_DB) &&
                    string.IsNullOrWhiteSpace(form.TransporterOKPO_DB) &&
                    string.IsNullOrWhiteSpace(form.StoragePlaceName_DB) &&
                    string.IsNullOrWhiteSpace(form.StoragePlaceCode_DB) &&
                    string.IsNullOrWhiteSpace(form.CodeRAO_DB) &&
                    string.IsNullOrWhiteSpace(form.StatusRAO_DB) &&
                    string.IsNullOrWhiteSpace(form.VolumeOutOfPack_DB) &&
                    string.IsNullOrWhiteSpace(form.MassOutOfPack_DB) &&
                    string.IsNullOrWhiteSpace(form.Quantity_DB) &&
                    string.IsNullOrWhiteSpace(form.TritiumActivity_DB) &&
                    string.IsNullOrWhiteSpace(form.BetaGammaActivity_DB) &&
                    string.IsNullOrWhiteSpace(form.AlphaActivity_DB) &&
                    string.IsNullOrWhiteSpace(form.TransuraniumActivity_DB) &&
                    string.IsNullOrWhiteSpace(form.RefineOrSortRAOCode_DB) &&
                    string.IsNullOrWhiteSpace(form.Subsidy_DB) &&
                    string.IsNullOrWhiteSpace(form.FcpNumber_DB) &&
                    string.IsNullOrWhiteSpace(form.ContractNumber_DB)
                    )
                {
                    formToDeleteList.Add(form);
                }
            }

            // No dialog appears when no row is empty.
            if (formToDeleteList.Count != 0)
            {
                async Task<string> GetDialogResult()
                {
                    var messageBoxStandardParams = new MessageBoxCustomParams
                    {
                        ButtonDefinitions = new ButtonDefinition[] {
                                            new ButtonDefinition {Name="Да"},
                                            new ButtonDefinition {Name="Нет"},
                                        },
                        ContentTitle = "Сохранение изменений",
                        ContentHeader = "Уведомление",
                        ContentMessage = $"В форме {vm.FormType} присутствуют пустые строчки.{Environment.NewLine}" +
                                    $"Вы хотите их удалить?",
                        MinWidth = 400,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };

                    return await MessageBoxManager
                    .GetMessageBoxCustomWindow(messageBoxStandardParams)
                    .ShowDialog(this);
                }

                // The dialog returns the name of the clicked button; any answer other than "Да"
                // leaves all rows in place.
                string? messageResult = await Dispatcher.UIThread.InvokeAsync<string>(GetDialogResult, DispatcherPriority.Normal);

                if (messageResult == "Да")
                {
                    // The context is disposed in the finally block even if removal, sorting or
                    // renumbering throws.
                    var db = new DBModel(StaticConfiguration.DBPath);

                    try
                    {
                        foreach (var form in formToDeleteList)
                        {
                            vm.Report.Rows.Remove(form);
                        }

                        // minItem is the smallest Order among the removed rows; rows below it keep
                        // their numbers.
                        long minItem = formToDeleteList.Min(x => x.Order);

                        await vm.Report.SortAsync();
                        // After sorting, rows with Order above minItem are numbered consecutively
                        // from minItem. Example: rows ordered 1–5 with 2 and 4 removed gives
                        // minItem 2; rows 3 and 5 become 2 and 3, row 1 keeps 1. ToArray takes a
                        // snapshot before the rows are changed.
                        foreach (Models.Forms.Form form in vm.Report.Rows
                           .GetEnumerable()
                         .Where(x => x.Order > minItem)
                           .Select(x=> (Models.Forms.Form)x)
                           .ToArray())
                        {
                            // Order is long but NumberInOrder_DB is int, so the value is narrowed.
                            form.NumberInOrder_DB = (int)minItem;
                            // Raising the change notification lets bound grid cells show the new
                            // number.
                            form.NumberInOrder.OnPropertyChanged();
                            minItem++;
                        }
                        await db.SaveChangesAsync();
                    }
                    finally 
                    {
                        await db.DisposeAsync();
                    }
                }
            }
        }

        #region column headers

        /// <summary>
        /// Шаблон заголовка колонки с номером графы.
        /// </summary>
        private static Border CreateHeaderTemplate(string text)
        {
            // The header text sits in the star-sized first column; the Auto column is left empty
            // here.
            Grid grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto")
            };

            TextBlock textBlock = new TextBlock { Text = text };
            Grid.SetColumn(textBlock, 0);
            grid.Children.Add(textBlock);

            Border border = new Border { Child = grid };
            // The "headerTemplate" style class lets XAML styles target these headers.
            border.Classes.Add("headerTemplate");
            return border;
        }

        /// <summary>
        /// Заголовки граф с 1 по 33.
        /// </summary>
        private static List<Border> CreateHeaderTemplates()
        {
            // Produces headers "1" through "33" in order, one per column added in
            // InitializeComponent.
            return Enumerable.Range(1, 33)
                .Select(x => CreateHeaderTemplate(x.ToString()))
                .ToList();
        }

        #endregion

        #region closing events

        /// <summary>
        /// Set only just before the final Close call, so the re-entered Closing handler returns at
        /// once and the window actually closes.
        /// </summary>
        private bool _isCloseConfirmed;

        /// <summary>
        /// Сохранение формы при закрытии окна.
        /// </summary>
        private async void OnStandardClosing(object? sender, System.ComponentModel.CancelEventArgs args)
        {
            if (_isCloseConfirmed) return;
            // The handler is async void, so Closing completes before any await resumes. The close
            // is cancelled first and reissued later with Close().
            args.Cancel = true;

            var vm = (Form_17VM)DataContext;
            // The prompt appears only when some row's State is not Unchanged. Changes outside Rows
            // do not trigger it, and with no such rows the window goes straight to discarding and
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
                // "Да" checks periods, offers to remove empty rows, then saves; "Нет" skips all of
                // this and goes on to close.
                if (result == "Да")
                {
                    await CheckPeriod(vm);
                    await RemoveEmptyForms(vm);
                    await vm.SaveReport();
                    if (vm.IsDocumentOpenedFromReportWindow)
                    {
                        // When opened from a report window, the matching report there is marked
                        // unchanged; if GetById finds none, nothing happens.
                        vm.ReportWindow.Reports.Collection.GetById(vm.Report.GetId)?.MarkedAllDataAsUnchanged();
                    }
                }
                else if (result != "Нет")
                {
                    // "Отмена", or any other result, returns with Cancel already set, so the
                    // window stays open and the flag stays false for the next attempt.
                    return;
                }
            }

            // Runs after a save, after "Нет", and when nothing had changed, before the flag is set
            // and the window is closed again.
            await vm.DiscardChanges();
            _isCloseConfirmed = true;
            Close();
        }

        #endregion
    }
}
