/*
 * Observable color, count starting at 1, and optional length; NombreVerrouille raises no change
 * notification.
 */
namespace Obdatix.App.ViewModels.Reception;

public partial class CouleurQuantiteVM : ObservableObject
{
    [ObservableProperty] private string? _couleur;
    [ObservableProperty] private int _nombre = 1;
    [ObservableProperty] private double? _longueur;

    public bool NombreVerrouille { get; set; }
}
