namespace Obdatix.App.Services;

/// <summary>Chiffres du tableau de bord.</summary>
public class DashboardData
{
    /// <summary>Ventes TTC nettes des retours, du jour et du mois en cours.</summary>
    public decimal VentesJour { get; init; }
    public decimal VentesMois { get; init; }
    /// <summary>ParametresSociete.ObjectifCaMensuel, null sans objectif.</summary>
    public decimal? ObjectifMois { get; init; }
    /// <summary>Ventes du mois en pourcentage de l'objectif (peut dépasser 100) ; 0 sans objectif.</summary>
    public double PourcentageObjectif { get; init; }
    public decimal SoldeCaisse { get; init; }
    public decimal CreancesEnCours { get; init; }
    public decimal DettesEnCours { get; init; }
    public decimal ValeurStock { get; init; }
    /// <summary>Couleurs et références sous leur seuil d'alerte.</summary>
    public List<AlerteStock> AlertesStock { get; init; } = [];
    /// <summary>Échéances fournisseurs non payées, en retard ou dues dans les 7 jours.</summary>
    public List<EcheanceAlerte> Echeances { get; init; } = [];
    /// <summary>Sept lignes, du jour J-6 à aujourd'hui.</summary>
    public List<VenteJour> Ventes7Jours { get; init; } = [];
}

/// <summary>Une couleur (Type Couleur) ou une référence (Type Reference) sous son seuil.</summary>
public class AlerteStock
{
    public TypeNoeud Type { get; init; }
    public int Id { get; init; }
    public string Libelle { get; init; } = string.Empty;
    public double MetresRestants { get; init; }
    public double Seuil { get; init; }
}

/// <summary>Une échéance de balle à payer bientôt ou en retard.</summary>
public class EcheanceAlerte
{
    public int EcheanceId { get; init; }
    public int BalleId { get; init; }
    public string CodeBalle { get; init; } = string.Empty;
    public string FournisseurNom { get; init; } = string.Empty;
    public DateTime DateEcheance { get; init; }
    /// <summary>Montant prévu moins ce qui en est déjà payé.</summary>
    public decimal Reste { get; init; }
    public bool EnRetard { get; init; }
}

/// <summary>Ventes TTC d'un jour.</summary>
public class VenteJour
{
    public DateTime Jour { get; init; }
    public decimal Montant { get; init; }
}
