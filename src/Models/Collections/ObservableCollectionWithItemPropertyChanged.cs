/*
 * Relays the PropertyChanged event of each element through ItemPropertyChanged. Items are
 * subscribed as they arrive and unsubscribed as they leave, so a listener attaches once to the
 * collection instead of to every item.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Models.Collections;

/// <summary>
/// Коллекция, которая сообщает и об изменении свойств своих элементов.
/// </summary>
public class ObservableCollectionWithItemPropertyChanged<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? ItemPropertyChanged;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        // Items are unhooked and hooked before the base raises CollectionChanged, so its handlers
        // already see new items relayed; a replace does both.
        foreach (T item in e.OldItems ?? new T[0]) item.PropertyChanged -= OnItemPropertyChanged;
        foreach (T item in e.NewItems ?? new T[0]) item.PropertyChanged += OnItemPropertyChanged;
        base.OnCollectionChanged(e);
    }

    protected override void ClearItems()
    {
        // A reset event carries no OldItems, so Clear has to unhook the items itself before the
        // base removes them.
        foreach (T item in this) item.PropertyChanged -= OnItemPropertyChanged;
        base.ClearItems();
    }

    private void OnItemPropertyChanged(object? sender, PropertyChangedEventArgs e) => ItemPropertyChanged?.Invoke(sender, e);
}
