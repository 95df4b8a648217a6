using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Ligne de l'arbre du stock, à tout niveau.</summary>
public class LigneStock
{
    public TypeNoeud Type { get; init; }
    public int Id { get; init; }
    /// <summary>Code de la référence, de la balle, de la couleur ou du rouleau ; vide pour une gamme.</summary>
    public string? Code { get; init; }
    public string Libelle { get; init; } = string.Empty;
    /// <summary>Niveau de la ligne, nommé dans la langue choisie.</summary>
    public string TypeLibelle => Type.Libelle();
    /// <summary>Référence d'une ligne trouvée par la recherche sous le niveau référence.</summary>
    public int? ReferenceId { get; init; }
    /// <summary>Rouleaux retirés exclus.</summary>
    public double MetresRestants { get; init; }
    public int NbRouleaux { get; init; }
    /// <summary>Mètres restants × prix d'achat indicatif de la référence.</summary>
    public decimal Valeur { get; init; }
    public bool ADesEnfants { get; init; }
}
