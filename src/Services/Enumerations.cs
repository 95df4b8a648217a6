namespace Obdatix.App.Services;

/// <summary>Cible d'un élément de checklist.</summary>
public enum CibleChecklist
{
    /// <summary>
    /// Number follows position; do not reorder if values are stored.
    /// </summary>
    Boutique,
    Reference,
    Balle,
    Vente,
    Caisse,
}

/// <summary>État d'affichage d'un champ.</summary>
public enum EtatChamp
{
    Normal,
    Positif,
    Negatif,
}
