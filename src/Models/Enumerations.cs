namespace Obdatix.App.Models;

/// <summary>Catégorie d'un mouvement de caisse.</summary>
public enum CategorieCaisse
{
    /// <summary>
    /// Enum members have no explicit values, so each one's number follows its position; inserting
    /// or reordering members changes any number already stored.
    /// </summary>
    EncaissementVente,
    PaiementFournisseur,
    DepenseManuelle,
    ApportManuel,
    AutreEntree,
    AutreSortie,
    RemboursementRetour,
    Salaire,
}

/// <summary>Rôle d'un compte utilisateur.</summary>
public enum RoleUtilisateur
{
    /// <summary>
    /// Position-based values as above; IAuthService reads this through EstPatron and EstEmploye.
    /// </summary>
    Patron,
    Employe,
}

/// <summary>Sens d'un mouvement de caisse.</summary>
public enum SensCaisse
{
    /// <summary>
    /// Sens carries the direction of a cash movement; CategorieCaisse gives its reason.
    /// </summary>
    Entree,
    Sortie,
}

/// <summary>Statut d'une ligne de vente.</summary>
public enum StatutLigneVente
{
    /// <summary>
    /// A sale line is only ever active or returned; a partial return shows up on the sale.
    /// </summary>
    Active,
    Retournee,
}

/// <summary>Statut d'un rouleau en stock.</summary>
public enum StatutRouleau
{
    /// <summary>
    /// Number follows position; do not reorder if values are stored.
    /// </summary>
    Disponible,
    Epuise,
    Reserve,
    Retire,
}

/// <summary>Statut d'une vente.</summary>
public enum StatutVente
{
    /// <summary>
    /// Number follows position; do not reorder if values are stored.
    /// </summary>
    Validee,
    PartiellementRetournee,
    Annulee,
}

/// <summary>Type d'un mouvement de stock.</summary>
public enum TypeMouvement
{
    /// <summary>
    /// Number follows position; do not reorder if values are stored.
    /// </summary>
    Entree,
    Sortie,
    Perte,
    Ajustement,
    Retour,
}

/// <summary>Type d'un paiement versé à un employé.</summary>
public enum TypePaiementSalaire
{
    /// <summary>
    /// Number follows position; do not reorder if values are stored.
    /// </summary>
    Salaire,
    Avance,
}

/// <summary>Type de vente.</summary>
public enum TypeVente
{
    /// <summary>
    /// Number follows position; do not reorder if values are stored.
    /// </summary>
    Detail,
    Gros,
}
