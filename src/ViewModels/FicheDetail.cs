using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Caractéristiques et photo de l'élément choisi dans l'arbre.</summary>
public class FicheDetail
{
    public TypeNoeud Type { get; init; }
    public int Id { get; init; }
    public string Titre { get; init; } = string.Empty;
    /// <summary>Photo de la couleur, sinon celle de la référence ; null sans photo.</summary>
    public string? PhotoPath { get; init; }
    public List<LigneFiche> Lignes { get; init; } = [];
}

/// <summary>Une caractéristique : libellé et valeur affichée.</summary>
public record LigneFiche(string Libelle, string Valeur);
