using Avalonia;
using Avalonia.Controls;
using Client_App.ViewModels.Forms;
using Models.Collections;
using Models.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.Grid;

/// <summary>
/// Основа команд таблицы окна формы: строки отчёта, новые строки, нумерация, выделение.
/// </summary>
public abstract class BaseGridAsyncCommand(BaseFormVM formVM) : BaseAsyncCommand
{
    protected BaseFormVM FormVM => formVM;

    protected RowCollection Rows => formVM.Report.Rows;

    /// <summary>
    /// Окно формы: владелец диалогов и буфер обмена.
    /// </summary>
    protected Window? Owner => formVM.FormWindow ?? OwnerWindow;

    /// <summary>
    /// Выделенные строки (параметр команды или выделение таблицы) в порядке таблицы.
    /// </summary>
    protected List<Form> Selected(object? parameter) =>
        (parameter as IEnumerable<Form> ?? formVM.SelectedForms).Where(Rows.Contains).OrderBy(Rows.IndexOf).ToList();

    /// <summary>
    /// Вставка count пустых строк с позиции index и перенумерация.
    /// </summary>
    protected void Insert(int index, int count)
    {
        for (var i = 0; i < count; i++) Rows.Insert(index + i, Form.New(formVM.FormType)!);
        Renumber();
    }

    /// <summary>
    /// Номера п/п 1..n в порядке строк.
    /// </summary>
    protected void Renumber()
    {
        for (var i = 0; i < Rows.Count; i++)
        {
            if (Rows[i].NumberInOrder_DB != i + 1) Rows[i].NumberInOrder.Value = i + 1;
        }
    }

    /// <summary>
    /// Запрос количества строк; 0, если окно закрыто без ответа.
    /// </summary>
    protected async Task<int> AskCount()
    {
        if (Owner is not { } owner) return 0;
        var count = new TextBox { Text = "1" };
        var add = new Button { Content = "Добавить", IsDefault = true };
        var cancel = new Button { Content = "Отмена", IsCancel = true };
        var dialog = new Window
        {
            Title = "Добавление строк",
            SizeToContent = SizeToContent.WidthAndHeight,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = new StackPanel
            {
                Margin = new Thickness(15),
                Spacing = 10,
                Children =
                {
                    new TextBlock { Text = "Количество строк:" },
                    count,
                    new StackPanel { Orientation = Avalonia.Layout.Orientation.Horizontal, Spacing = 8, Children = { add, cancel } }
                }
            }
        };
        add.Click += (_, _) => dialog.Close(int.TryParse(count.Text, out var n) && n > 0 ? n : 0);
        cancel.Click += (_, _) => dialog.Close(0);
        dialog.Opened += (_, _) => { count.Focus(); count.SelectAll(); };
        return await dialog.ShowDialog<int>(owner);
    }
}
