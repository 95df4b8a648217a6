namespace Obdatix.App.Services;

/// <summary>État de la liste des premiers pas.</summary>
public class EtatPremiersPas
{
    /// <summary>Une étape par CibleChecklist, dans l'ordre de l'énumération.</summary>
    public List<EtapePremiersPas> Etapes { get; init; } = [];
    public bool ToutFait => Etapes.All(e => e.Fait);
    /// <summary>Part des étapes faites, de 0 à 100.</summary>
    public double Pourcentage => Etapes.Count == 0 ? 0 : 100.0 * Etapes.Count(e => e.Fait) / Etapes.Count;
}

/// <summary>Une étape de mise en route.</summary>
public class EtapePremiersPas
{
    public CibleChecklist Cible { get; init; }
    public string Libelle { get; init; } = string.Empty;
    public bool Fait { get; init; }
}
