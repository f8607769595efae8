using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace Models;

/// <summary>
/// Сущность с обёртками полей для привязки и состоянием изменений.
/// </summary>
public abstract class BindableEntity : INotifyPropertyChanged
{
    private readonly Dictionary<string, object> _wrappers = new();

    private Action? _notifyWrappers;

    /// <summary>
    /// Added for a new entity; Unchanged once loaded or saved; Modified after an edit.
    /// </summary>
    [NotMapped]
    public EntityState State { get; set; } = EntityState.Added;

    public event PropertyChangedEventHandler? PropertyChanged;

    protected BindableValue<T> Bind<T>(Func<T> get, Action<T> set, [CallerMemberName] string name = "")
    {
        if (!_wrappers.TryGetValue(name, out var wrapper))
        {
            var created = new BindableValue<T>(get, value =>
            {
                set(value);
                if (State == EntityState.Unchanged) State = EntityState.Modified;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            });
            _notifyWrappers += () => created.OnPropertyChanged();
            wrapper = _wrappers[name] = created;
        }
        return (BindableValue<T>)wrapper;
    }

    /// <summary>
    /// Сообщает привязкам всех обёрток, что поля модели изменились в обход них.
    /// </summary>
    public void NotifyWrappers() => _notifyWrappers?.Invoke();

    /// <summary>
    /// Обёртка текстового поля, пустой ввод сохраняется как null.
    /// </summary>
    protected BindableValue<string?> BindText(Func<string?> get, Action<string?> set, [CallerMemberName] string name = "") =>
        Bind(get, x => set(string.IsNullOrEmpty(x) ? null : x), name);
}
