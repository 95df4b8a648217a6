// Stand-in for the WPF-UI library's icon names: only the values the app names.
namespace Wpf.Ui.Controls;

public enum SymbolRegular
{
    Empty,
}
