namespace Obdatix.App.Services;

/// <summary>État de l'essai.</summary>
public class InfoEssai
{
    /// <summary>La demande d'essai a été faite (le début est enregistré).</summary>
    public bool Demarre { get; init; }
    public int JoursRestants { get; init; }
    /// <summary>Essai démarré et arrivé à son terme.</summary>
    public bool Termine { get; init; }
}
