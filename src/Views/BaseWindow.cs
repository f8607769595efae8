/*
 * Base for form windows whose view model is a BaseFormVM. When the data context is first set, it
 * fills the template columns of the window's dataGrid from the form type's property names, column
 * 0 being the row number and the others the row's string wrappers. It then binds the report's
 * rows, mirrors the grid selection into the view model and writes a committed cell edit back to
 * the row. Typing on a selected cell starts editing with the typed text.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Client_App.ViewModels.Forms;
using Models;
using Models.Forms;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Client_App.Views;

/// <summary>
/// Основа окон форм.
/// </summary>
public class BaseWindow<T> : Window where T : BaseFormVM
{
    protected virtual bool IsFullScreenWindow => false;

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        if (IsFullScreenWindow) WindowState = WindowState.Maximized;
    }

    #region Grid

    /// <summary>
    /// Таблица dataGrid окна: строки отчёта, по ячейке на графу (№ п/п, затем поля строки по порядку),
    /// выделение и редактирование в view model.
    /// </summary>
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Runs once per grid: a window without a dataGrid, or a grid that already has rows from an
        // earlier call, is left alone.
        if (DataContext is not T vm || this.FindControl<DataGrid>("dataGrid") is not { } grid || grid.ItemsSource != null) return;
        vm.FormWindow = this;

        const BindingFlags declared = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        // A fresh row of the form type is made only to read the names of its own
        // BindableValue<string?> properties; "NumberInOrder" goes first, so grid column i goes
        // with names[i].
        var names = Form.New(vm.FormType)!.GetType().GetProperties(declared)
            .Where(x => x.PropertyType == typeof(BindableValue<string?>)).Select(x => x.Name).Prepend("NumberInOrder").ToArray();
        // Графа с кодом из списка view model окна (OperationCode → OperationCodes) и его шаблон (OperationCodePattern).
        var codes = names.Select(x => vm.GetType().GetProperty(x + "s", declared)?.GetValue(vm) as IEnumerable).ToArray();
        var patterns = names.Select(x => vm.GetType().GetProperty(x + "Pattern", declared)?.GetValue(vm) as string).ToArray();

        for (var i = 0; i < grid.Columns.Count && i < names.Length; i++)
        {
            // Only template columns with no cell template are filled; a column given a template in
            // markup keeps it, and its index still lines up with names.
            if (grid.Columns[i] is not DataGridTemplateColumn { CellTemplate: null } column) continue;
            var path = names[i] + ".Value";
            var list = codes[i];
            column.Header ??= "";
            column.MinWidth = i == 0 ? 50 : 90;
            column.CellTemplate = new FuncDataTemplate<Form>((_, _) => new TextBlock
            {
                Margin = new(6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                [!TextBlock.TextProperty] = new Binding(path)
            });
            // Editors bind one way, so typed text reaches the row only through CellEditEnding
            // below; a column with a code list gets an editable ComboBox, others a TextBox.
            column.CellEditingTemplate = new FuncDataTemplate<Form>((_, _) => list is null
                ? new TextBox { [!TextBox.TextProperty] = new Binding(path, BindingMode.OneWay) }
                : new ComboBox { IsEditable = true, ItemsSource = list, [!ComboBox.TextProperty] = new Binding(path, BindingMode.OneWay) });
        }

        grid.ItemsSource = vm.Report.Rows;
        // Указатель над пустой частью таблицы тоже «над таблицей» (IsPointerOver для сочетаний клавиш).
        grid.Background ??= Brushes.Transparent;
        // Строки в буфер обмена копирует команда CopyRows, а не сама таблица.
        grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
        grid.SelectionChanged += (_, _) =>
        {
            vm.SelectedForms.Clear();
            foreach (var row in grid.SelectedItems.OfType<Form>()) vm.SelectedForms.Add(row);
            vm.SelectedForm = grid.SelectedItem as Form;
        };
        grid.PreparingCellForEdit += (_, args) =>
        {
            vm.DataGridIsEditing = true;
            (args.EditingElement as TextBox)?.SelectAll();
        };
        grid.CellEditEnded += (_, _) => vm.DataGridIsEditing = false;

        // Набранное значение пишется в строку при завершении правки; код, не подходящий под шаблон, отклоняется.
        grid.CellEditEnding += (_, args) =>
        {
            var i = grid.Columns.IndexOf(args.Column);
            // Only a committed edit is written; cancelling, or a column outside the known names,
            // leaves the row as it was.
            if (args.EditAction != DataGridEditAction.Commit || args.Row.DataContext is not Form row || i < 0 || i >= names.Length) return;
            var text = (args.EditingElement as TextBox)?.Text ?? (args.EditingElement as ComboBox)?.Text ?? "";
            if (i == 0)
            {
                if (int.TryParse(text, out var number) && number != row.NumberInOrder_DB) row.NumberInOrder.Value = number;
                return;
            }
            // Column 0 is the row number, so grid column i maps to row.Columns[i - 1].
            var cell = row.Columns[i - 1];
            // A null cell counts as "", so committing an empty editor on an empty cell writes
            // nothing.
            if ((patterns[i] is not { } pattern || Regex.IsMatch(text, pattern)) && (cell.Value ?? "") != text) cell.Value = text;
        };

        // Набор текста на выделенной ячейке начинает её правку с набранного текста.
        grid.TextInput += (_, args) =>
        {
            if (vm.DataGridIsEditing || grid.SelectedItem is not { } item || grid.CurrentColumn is not { } current || !grid.BeginEdit()) return;
            args.Handled = true;
            // The editor exists only after the grid has laid out the cell, so the typed text is
            // applied later, at Loaded priority, to the first TextBox inside the cell.
            Dispatcher.UIThread.Post(() =>
            {
                if (current.GetCellContent(item)?.GetSelfAndVisualDescendants().OfType<TextBox>().FirstOrDefault() is not { } box) return;
                box.Focus();
                box.Text = args.Text;
                box.CaretIndex = box.Text?.Length ?? 0;
            }, DispatcherPriority.Loaded);
        };
    }

    #endregion
}
