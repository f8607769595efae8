// Stand-in for the MessageBox.Avalonia 2.x API: the dialog that the manager hands out.
using Avalonia.Controls;
using System.Threading.Tasks;

namespace MessageBox.Avalonia.Base;

public interface IMsBoxWindow<T>
{
    /// <summary>Shows the dialog modally over the owner; completes with the button pressed.</summary>
    Task<T> ShowDialog(Window? owner);
}
