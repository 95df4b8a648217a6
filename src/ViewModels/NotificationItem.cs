/*
 * Init-only data for one notification: title, detail, icon, severity and an optional action to
 * run.
 */
using Wpf.Ui.Controls;
namespace Obdatix.App.ViewModels;

public class NotificationItem
{
    public string Titre { get; init; } = string.Empty;
    public string Detail { get; init; } = string.Empty;
    public SymbolRegular Icone { get; init; }
    public GraviteNotif Gravite { get; init; }
    public Action? Executer { get; init; }
}
