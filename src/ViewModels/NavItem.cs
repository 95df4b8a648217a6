/*
 * Init-only data for one navigation entry: section, label, icon, an icon key and an attached
 * object.
 */
using Wpf.Ui.Controls;

namespace Obdatix.App.ViewModels;

public class NavItem
{
    public string Section { get; init; } = string.Empty;
    public string Libelle { get; init; } = string.Empty;
    public SymbolRegular Icone { get; init; }
    public string CleIcone { get; init; } = "dash";
    public object? Vm { get; init; }
}
