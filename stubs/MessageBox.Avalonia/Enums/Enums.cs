// Stand-in for the MessageBox.Avalonia 2.x API: the button sets and results the windows use.
namespace MessageBox.Avalonia.Enums;

public enum ButtonEnum { Ok }

public enum ButtonResult { None, Ok }
