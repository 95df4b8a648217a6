namespace Obdatix.App.ViewModels;

/// <summary>Rouleau disponible à la vente.</summary>
public class RouleauDisponible
{
    public int RouleauId { get; init; }
    public int CouleurId { get; init; }
    public string CouleurNom { get; init; } = string.Empty;
    public string CodeRouleau { get; init; } = string.Empty;
    /// <summary>Mètres restants du rouleau.</summary>
    public double Longueur { get; init; }
    public DateTime DateEntree { get; init; }
}
