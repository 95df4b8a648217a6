namespace Obdatix.App.ViewModels;

/// <summary>Rouleau disponible à la vente.</summary>
public class RouleauDisponible
{
}
