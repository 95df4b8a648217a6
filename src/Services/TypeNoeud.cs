namespace Obdatix.App.Services;

/// <summary>Niveau d'un élément dans l'arborescence du stock.</summary>
public enum TypeNoeud
{
    /// <summary>
    /// Ordered from top to bottom of the stock tree, matching IStockService's five Get methods.
    /// </summary>
    Reference = 0,
    Balle = 1,
    Gamme = 2,
    Couleur = 3,
    Rouleau = 4
}
