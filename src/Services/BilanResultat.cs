using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Résultats d'une période (semaine, mois ou année).</summary>
public class BilanResultat
{
    public PeriodeBilan Periode { get; init; }
    public string Libelle { get; init; } = string.Empty;
    public DateTime Debut { get; init; }
    /// <summary>Dernier jour de la période, inclus.</summary>
    public DateTime Fin { get; init; }
    public int NbVentes { get; init; }
    /// <summary>Ventes nettes des retours.</summary>
    public decimal VentesTTC { get; init; }
    public decimal VentesHT { get; init; }
    public decimal VentesTva { get; init; }
    /// <summary>Coût d'achat des mètres vendus (prix d'achat figés sur les lignes).</summary>
    public decimal CoutAchat { get; init; }
    public decimal MargeBrute { get; init; }
    public EtatChamp EtatMarge => EtatDe(MargeBrute);
    public decimal EntreesCaisse { get; init; }
    public decimal SortiesCaisse { get; init; }
    public Dictionary<CategorieCaisse, decimal> EntreesParCategorie { get; init; } = [];
    public Dictionary<CategorieCaisse, decimal> SortiesParCategorie { get; init; } = [];
    public decimal SalairesPayes { get; init; }
    public decimal AchatsBalles { get; init; }
    public decimal CreancesEnCours { get; init; }
    public decimal DettesEnCours { get; init; }
    public decimal ValeurStock { get; init; }

    /// <summary>Signe d'un chiffre pour l'affichage : Positif, Negatif ou Normal à zéro.</summary>
    public static EtatChamp EtatDe(decimal valeur)
        => valeur > 0 ? EtatChamp.Positif : valeur < 0 ? EtatChamp.Negatif : EtatChamp.Normal;
}
