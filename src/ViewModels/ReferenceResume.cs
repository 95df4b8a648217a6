namespace Obdatix.App.ViewModels;

/// <summary>Ligne de la liste des références.</summary>
public class ReferenceResume
{
    public int Id { get; init; }
    public string Code { get; init; } = string.Empty;
    public string Nom { get; init; } = string.Empty;
    public string? Matiere { get; init; }
    public string? CouleurHex { get; init; }
    public string? PhotoPath { get; init; }
    /// <summary>Rouleaux retirés exclus, comme pour <see cref="Models.Couleur.LongueurRestante"/>.</summary>
    public double MetresRestants { get; init; }
    public int NbRouleaux { get; init; }
}
