// Stand-in for the WPF-UI library's icon names: only the values the app names.
namespace Wpf.Ui.Controls;

public enum SymbolRegular
{
    Empty,
    Home24,
    Box24,
    Cart24,
    People24,
    VehicleTruck24,
    Money24,
    Warning24,
    CalendarClock24,
    Payment24,
    Wallet24,
    Clock24,
    ArrowDownload24,
}
