using Avalonia.Controls;
using Client_App.ViewModels.Forms;
using System;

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
}
