namespace Obdatix.App.Models;

/// <summary>
/// Référentiel des noms de couleurs déjà employés, partagé entre toutes
/// les gammes/balles de la boutique, afin d'éviter les doublons et faciliter
/// la réutilisation.
/// </summary>
public class CouleurConnue
{
    /// <summary>
    /// One row per colour name, reused across every range and bale.
    /// </summary>
    public int Id { get; set; }
    public string Nom { get; set; } = string.Empty;
}
