/*
 * Hosts the editor for form 1.8 rows, bound to a Form_18VM, and maps Ctrl shortcuts over the data
 * grid to view-model commands. Closing is intercepted: if any row's entity state is not Unchanged,
 * the user chooses to save, discard or stay. Saving first shows a notice if the report's period
 * overlaps another report of the same form, then offers to delete fully empty rows and renumber
 * the rest, and then calls the view model's save. Unless the user cancels, changes are discarded
 * and the window closes through a second Close call, which the _isCloseConfirmed flag lets
 * through.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Client_App.ViewModels;
using Client_App.ViewModels.Forms.Forms1;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client_App.Commands.AsyncCommands;
using MessageBox.Avalonia.Enums;
using System.Collections.ObjectModel;
using Models.Forms.Form1;
using Models.Forms;
using Avalonia.Threading;
using Models.DBRealization;
using MessageBox.Avalonia.Base;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Models;
using Models.Collections;
using Models.Interfaces;


namespace Client_App.Views.Forms.Forms1
{
    /// <summary>
    /// Форма 1.8
    /// </summary>
    public partial class Form_18 : BaseWindow<Form_18VM>
    {
        /// <summary>
        /// Set just before the final Close() in OnStandardClosing so that the Closing event it
        /// raises returns at once; without it every Close would cancel itself and prompt again.
        /// </summary>
        private bool _isCloseConfirmed = false;
        /// <summary>
        /// Tells BaseWindow this window is full screen; InitializeComponent also maximizes it.
        /// </summary>
        protected override bool IsFullScreenWindow => true;
        /// <summary>
        /// Конструктор для дизайнера
        /// </summary>
        public Form_18()
        {
            // Designer path: builds its own empty view model and shows itself immediately.
            InitializeComponent();
            DataContext = new Form_18VM();
            // OnStandardClosing is not attached here, so closing this instance skips the save
            // prompt.
            Show();
        }
        /// <summary>
        /// Полноценный конструктор, требует загруженную VM
        /// </summary>
        /// <param name="vm"></param>
        public Form_18(Form_18VM vm)
        {
            InitializeComponent();
            DataContext = vm;
            // Only this constructor hooks the save-on-close logic, so the passed view model must
            // already hold a loaded Report.
            Closing += OnStandardClosing;
        }

        /// <summary>
        /// Внутренняя инициализация компонентов
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            //Полноэкранный режим
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Обработчик события для кнопки копирования данных от предыдущий строчки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyExecutorData_Click(object sender, RoutedEventArgs e)
        {
            // A new command is built on each click around the current DataContext; the cast throws
            // if the DataContext is not a Form_18VM.
            NewCopyExecutorDataAsyncCommand command = new((Form_18VM)DataContext);
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Сочетания клавиш для DataGrid
        /// </summary>
        /// <param name="sender">Объект</param>
        /// <param name="e">Событие</param>
        private void DataGrid_KeyUp(object? sender, KeyEventArgs e)
        {
            // Any other or missing view model disables all shortcuts.
            if (DataContext is not Form_18VM vm)
            {
                return;
            }

            // The grid is found by its XAML name and can be null if no control has that name.
            DataGrid dataGrid = this.FindControl<DataGrid>("dataGrid");

            if (dataGrid?.DataContext == null)
            {
                return;
            }

            // The selection is read once; the selection-based shortcuts (I, D, U, C, V) do
            // nothing, and leave e.Handled false, when it is null or empty.
            ObservableCollection<Form> selectedForms = vm.SelectedForms;

            if (dataGrid == null)
            {
                return;
            }

            // Shortcuts fire only while the pointer is over the grid and the modifier is exactly
            // Control, so Ctrl+Shift+A, for example, is ignored.
            if (!dataGrid.IsPointerOver || e.KeyModifiers != KeyModifiers.Control)
            {
                return;
            }

            // Row-structure shortcuts run even while a cell is being edited; only copy and paste
            // below are gated by the edit state.
            switch (e.Key)
            {
                case Key.A:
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
                    if ((selectedForms != null) && (selectedForms.Count > 0))
                    {
                        vm.AddRowsIn.Execute(selectedForms);
                        e.Handled = true;
                    }
                    break;
                case Key.D:
                    if ((selectedForms != null) && (selectedForms.Count > 0))
                    {
                        vm.DeleteRows.Execute(selectedForms);
                        e.Handled = true;
                    }
                    break;
                case Key.O:
                    vm.SetNumberOrder.Execute(null);
                    e.Handled = true;
                    break;
                case Key.U:
                    if ((selectedForms != null) && (selectedForms.Count > 0))
                    {
                        vm.DeleteDataInRows.Execute(selectedForms);
                        e.Handled = true;
                    }
                    break;
            }

            if (vm.DataGridIsEditing)
            {
                return; // Если редактируется строка - отключить копирование и вставку
            }

            // Reached only when no cell is being edited, so copy and paste inside a cell editor
            // keep their normal text behaviour.
            switch (e.Key)
            {
                case Key.C:
                    if ((selectedForms != null) && (selectedForms.Count > 0))
                    {
                        vm.CopyRows.Execute(selectedForms);
                        e.Handled = true;
                    }
                    break;
                case Key.V:
                    if ((selectedForms != null) && (selectedForms.Count > 0))
                    {
                        vm.PasteRows.Execute(selectedForms);
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Проверка на пересечение периодов
        /// </summary>
        /// <param name="vm"></param>
        private async Task CheckPeriod(Form_18VM vm)
        {
            _ = Avalonia.Application.Current?.ApplicationLifetime;

            // Reports of forms 1.0 and 2.0 are never checked for period overlap.
            if (vm.Report.FormNum_DB == "1.0" || vm.Report.FormNum_DB == "2.0")
            {
                return;
            }

            Reports reps = vm.Reports;
            ObservableCollectionWithItemPropertyChanged<Report> rep_coll = reps.Report_Collection;
            Report rep = vm.Report;

            // If either date of the edited report fails to parse, no check is made; other reports
            // whose dates fail to parse are skipped in the same way.
            if (DateOnly.TryParse(rep.StartPeriod_DB, out DateOnly startPeriodNew)
            && DateOnly.TryParse(rep.EndPeriod_DB, out DateOnly endPeriodNew))
            {
                // Compares only with other reports of the same form number in the organization's
                // collection, excluding this report by Id.
                var filteredReps = rep_coll.Where(x => x.FormNum_DB == rep.FormNum_DB && x.Id != rep.Id);

                foreach (var currentReport in filteredReps)
                {
                    if (DateOnly.TryParse(currentReport.StartPeriod_DB, out DateOnly startPeriodOld)
                    && DateOnly.TryParse(currentReport.EndPeriod_DB, out DateOnly endPeriodOld))
                    {
                        // Strict comparison, so periods that only share a boundary day do not
                        // overlap: new 01.01–31.03 against old 31.03–30.06 gives 31.03 > 31.03
                        // false. New 01.02–30.04 against old 01.01–31.03 gives 01.02 < 31.03 and
                        // 30.04 > 01.01, so it overlaps.
                        if (startPeriodNew < endPeriodOld && endPeriodNew > startPeriodOld)
                        {
                            // Only the first overlapping report is shown, and the notice is
                            // informational; after it the method returns and the caller goes on to
                            // save anyway.
                            _ = await Dispatcher.UIThread.InvokeAsync(async () =>
                            {
                                var input = new MessageBoxStandardParams
                                {
                                    ButtonDefinitions = ButtonEnum.Ok,
                                    ContentTitle = "Пересечение",
                                    ContentHeader = "Уведомление",
                                    ContentMessage = $"У организации {reps.Master_DB.RegNoRep.Value}_{reps.Master_DB.OkpoRep.Value} {Environment.NewLine}" +
                                    $"присутствует отчёт по форме {currentReport.FormNum_DB} {currentReport.StartPeriod_DB}-{currentReport.EndPeriod_DB}{Environment.NewLine}" +
                                    $"пересекающийся с введённым периодом {rep.StartPeriod_DB}-{rep.EndPeriod_DB}.",
                                    MinWidth = 450,
                                    MinHeight = 170,
                                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                                };

                                // Awaiting the dialog owned by this window makes the closing
                                // sequence wait until the user dismisses it.
                                return await MessageBoxManager.GetMessageBoxStandardWindow(input).ShowDialog(this);
                            }, DispatcherPriority.Normal);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Удалить полностью пустые формы
        /// </summary>
        /// <param name="vm"></param>
        private async Task RemoveEmptyForms(Form_18VM vm)
        {
            _ = Avalonia.Application.Current?.ApplicationLifetime;

            List<Form> formToDeleteList = [];

            // Works on a snapshot of the rows of the current form type so the collection can be
            // changed later; every row must be a Form18 for the cast.
            foreach (Form18 form1 in vm.Report[vm.FormType].ToList<Form18>())
            {
                // A row counts as empty only when all these string fields are null or whitespace
                // and, in the nested check, DocumentVid_DB is null as well.
                if ((string.IsNullOrWhiteSpace(form1.OperationCode_DB))
                    && (string.IsNullOrWhiteSpace(form1.OperationDate_DB))
                    && (string.IsNullOrWhiteSpace(form1.PassportNumber_DB))
                    && (string.IsNullOrWhiteSpace(form1.IndividualNumberZHRO_DB))
                    && (string.IsNullOrWhiteSpace(form1.PassportNumber_DB))
                    && (string.IsNullOrWhiteSpace(form1.Volume6_DB))
                    && (string.IsNullOrWhiteSpace(form1.Mass7_DB))
                    && (string.IsNullOrWhiteSpace(form1.SaltConcentration_DB))
                    && (string.IsNullOrWhiteSpace(form1.Radionuclids_DB))
                    && (string.IsNullOrWhiteSpace(form1.SpecificActivity_DB)))
                {
                    if ((form1.DocumentVid_DB == null)
                        && (string.IsNullOrWhiteSpace(form1.DocumentNumber_DB))
                        && (string.IsNullOrWhiteSpace(form1.DocumentDate_DB))
                        && (string.IsNullOrWhiteSpace(form1.ProviderOrRecieverOKPO_DB))
                        && (string.IsNullOrWhiteSpace(form1.TransporterOKPO_DB))
                        && (string.IsNullOrWhiteSpace(form1.StoragePlaceName_DB))
                        && (string.IsNullOrWhiteSpace(form1.StoragePlaceCode_DB))
                        && (string.IsNullOrWhiteSpace(form1.CodeRAO_DB))
                        && (string.IsNullOrWhiteSpace(form1.StatusRAO_DB))
                        && (string.IsNullOrWhiteSpace(form1.Volume20_DB))
                        && (string.IsNullOrWhiteSpace(form1.Mass21_DB))
                        && (string.IsNullOrWhiteSpace(form1.TritiumActivity_DB))
                        && (string.IsNullOrWhiteSpace(form1.BetaGammaActivity_DB))
                        && (string.IsNullOrWhiteSpace(form1.AlphaActivity_DB))
                        && (string.IsNullOrWhiteSpace(form1.TransuraniumActivity_DB))
                        && (string.IsNullOrWhiteSpace(form1.RefineOrSortRAOCode_DB))
                        && (string.IsNullOrWhiteSpace(form1.Subsidy_DB))
                        && (string.IsNullOrWhiteSpace(form1.FcpNumber_DB))
                        && (string.IsNullOrWhiteSpace(form1.ContractNumber_DB)))
                    {
                        formToDeleteList.Add(form1);
                    }
                }
            }

            // The user is asked only when at least one empty row was found.
            if (formToDeleteList.Count != 0)
            {
                var deleteEmptyStrings = await Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    var input = new MessageBoxCustomParams
                    {
                        ButtonDefinitions = new[]
                            {
                                new MessageBox.Avalonia.Models.ButtonDefinition { Name = "Да" },
                                new MessageBox.Avalonia.Models.ButtonDefinition { Name = "Нет" },
                            },
                        ContentTitle = "Сохранение изменений",
                        ContentHeader = "Уведомление",
                        ContentMessage = $"В форме {vm.FormType} присутствуют пустые строчки." +
                        $"{Environment.NewLine}" +
                        $"Вы хотите их удалить?",
                        MinWidth = 400,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };

                    return await MessageBoxManager.GetMessageBoxCustomWindow(input).ShowDialog(this);
                }, DispatcherPriority.Normal);

                // Any answer but "Да", including dismissing the box, keeps the empty rows.
                if (deleteEmptyStrings == "Да")
                {
                    // A fresh database context on the configured path is opened for this
                    // operation; its SaveChangesAsync runs after the rows are removed and
                    // renumbered.
                    await using DBModel db = new(StaticConfiguration.DBPath);

                    foreach (Form i in formToDeleteList)
                    {
                        vm.Report.Rows.Remove(i);
                    }

                    // The smallest Order among the deleted rows becomes the first number handed
                    // out again.
                    long minItem = formToDeleteList.Min(x => x.Order);

                    // Rows are sorted before filtering so the renumbering loop walks them in the
                    // sorted order.
                    await vm.Report.SortAsync();
                    // Example: rows with Order 1 to 6, rows 2 and 4 deleted, so minItem is 2; the
                    // remaining rows with Order above 2 are 3, 5 and 6.
                    Form[] forms = vm.Report.Rows.GetEnumerable().Where(x => ((INumberInOrder)x).Order > minItem).Cast<Form>().ToArray();

                    foreach (Form item in forms)
                    {
                        // Post-increment assigns 2, 3 and 4 to those rows in the example, closing
                        // the gaps; the long counter is narrowed to int.
                        item.NumberInOrder_DB = (int)(minItem++);
                        // Raises a change notification on the number so bound cells show the new
                        // value.
                        item.NumberInOrder.OnPropertyChanged("RemoveEmptyForms");
                    }

                    await db.SaveChangesAsync();
                }
            }
        }

        #region closing events

        /// <summary>
        /// Сохранение формы при закрытии окна.
        /// </summary>
        private async void OnStandardClosing(object? sender, System.ComponentModel.CancelEventArgs args)
        {
            // The second pass, raised by the Close() at the end of this handler, lets the window
            // close.
            if (_isCloseConfirmed) return;
            // Cancel must be set before the first await: this handler is async void, so the window
            // reads the event arguments as soon as it yields, and closing is finished later by
            // calling Close().
            args.Cancel = true;

            var vm = (Form_18VM)DataContext;
            // The prompt appears only if some row has a state other than Unchanged; otherwise
            // control falls straight through to discard and close.
            if (vm.Report.Rows.GetEnumerable().Any(x => x.State != EntityState.Unchanged))
            {
                MessageBoxCustomParams messageBoxCustomParams = new()
                {
                    ButtonDefinitions = new[]
                    {
                        new MessageBox.Avalonia.Models.ButtonDefinition { Name = "Да" },
                        new MessageBox.Avalonia.Models.ButtonDefinition { Name = "Нет" },
                        new MessageBox.Avalonia.Models.ButtonDefinition { Name = "Отмена" },
                    },
                    ContentTitle = "Сохранение изменений",
                    ContentHeader = "Уведомление",
                    ContentMessage = $"Сохранить форму {vm.FormType}?",
                    MinWidth = 400,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var result = await MessageBoxManager.GetMessageBoxCustomWindow(messageBoxCustomParams).ShowDialog(this);
                // Order matters: the overlap notice comes first, then empty-row removal and
                // renumbering, so those edits are part of what SaveReport writes.
                if (result == "Да")
                {
                    await CheckPeriod(vm);
                    await RemoveEmptyForms(vm);
                    await vm.SaveReport();
                    // When the form was opened from a report window, the matching report there is
                    // marked unchanged, if it is found by id.
                    if (vm.IsDocumentOpenedFromReportWindow)
                    {
                        vm.ReportWindow.Reports.Collection.GetById(vm.Report.GetId)?.MarkedAllDataAsUnchanged();
                    }
                }
                else if (result != "Нет")
                {
                    // "Отмена" or dismissing the box leaves the window open, since Cancel is
                    // already true.
                    return;
                }
            }

            // Reached after saving, after "Нет", or when nothing had changed; unsaved edits are
            // discarded before the window goes away.
            await vm.DiscardChanges();
            // The flag must be set before Close() so the Closing event this raises passes straight
            // through.
            _isCloseConfirmed = true;
            Close();
        }

        #endregion
    }
}
