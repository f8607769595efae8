// Stand-in for the MessageBox.Avalonia 2.x API: the modal dialog window, built in code.
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using MessageBox.Avalonia.Base;
using MessageBox.Avalonia.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MessageBox.Avalonia.Views;

public class MsBoxWindow<T> : Window, IMsBoxWindow<T>
{
    private T _result;

    public MsBoxWindow(AbstractMessageBoxParams @params, IEnumerable<(string Text, T Result)> buttons, T closedResult)
    {
        _result = closedResult;
        Title = @params.ContentTitle;
        MinWidth = @params.MinWidth;
        MinHeight = @params.MinHeight;
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = @params.WindowStartupLocation;
        var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
        foreach (var (text, result) in buttons)
        {
            var button = new Button { Content = text };
            button.Click += (_, _) => { _result = result; Close(); };
            buttonPanel.Children.Add(button);
        }
        Content = new StackPanel
        {
            Margin = new(15),
            Spacing = 10,
            Children =
            {
                new TextBlock { Text = @params.ContentHeader, FontWeight = FontWeight.Bold },
                new TextBlock { Text = @params.ContentMessage, TextWrapping = TextWrapping.Wrap },
                buttonPanel
            }
        };
    }

    /// <summary>
    /// Modal over the owner; without an owner, a plain window awaited until it closes.
    /// </summary>
    public new async Task<T> ShowDialog(Window? owner)
    {
        if (owner is not null)
        {
            await ShowDialog<object?>(owner);
            return _result;
        }
        var closed = new TaskCompletionSource();
        Closed += (_, _) => closed.TrySetResult();
        Show();
        await closed.Task;
        return _result;
    }
}
