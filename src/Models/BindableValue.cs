using System;
using System.ComponentModel;

namespace Models;

/// <summary>
/// Обёртка поля для привязки: читает и пишет поле модели, сообщает об изменении значения.
/// </summary>
public class BindableValue<T> : INotifyPropertyChanged
{
    private readonly Func<T> _get;
    private readonly Action<T> _set;

    public BindableValue(Func<T> get, Action<T> set)
    {
        _get = get;
        _set = set;
    }

    public T Value
    {
        get => _get();
        set
        {
            _set(value);
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Whatever name the caller gives, the bound controls are told that Value changed.
    /// </summary>
    public void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
}
