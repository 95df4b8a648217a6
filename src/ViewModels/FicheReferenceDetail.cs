using Obdatix.App.Models;

namespace Obdatix.App.ViewModels;

/// <summary>Fiche détaillée d'une référence.</summary>
public class FicheReferenceDetail
{
    public int Id { get; init; }
    public string Code { get; init; } = string.Empty;
    public string Nom { get; init; } = string.Empty;
    public string? PhotoPath { get; init; }
    public string CouleurHex { get; init; } = string.Empty;
    /// <summary>Gammes de même nom regroupées sur toutes les balles, la plus fournie d'abord.</summary>
    public List<GammeRefResume> Gammes { get; init; } = [];
    public List<ArrivageRefResume> Arrivages { get; init; } = [];
    /// <summary>Derniers mouvements de stock, le plus récent d'abord.</summary>
    public List<MouvementRefResume> Mouvements { get; init; } = [];
    public double StockRestant { get; init; }
    public int Rouleaux { get; init; }
    public decimal ValeurTotale { get; init; }
    /// <summary>Mètres vendus (nets des retours) sur les 30 derniers jours.</summary>
    public double Ventes30j { get; init; }
    /// <summary>Évolution en % contre les 30 jours d'avant ; null quand ceux-ci n'ont rien vendu.</summary>
    public double? DeltaPct { get; init; }
    /// <summary>Ventes par semaine, de la plus ancienne à la courante, rapportées à la plus forte.</summary>
    public IReadOnlyList<double> SparkRatios { get; init; } = [];
}

/// <summary>Une gamme de la fiche référence.</summary>
public class GammeRefResume
{
    public string Chip { get; init; } = string.Empty;
    public string Nom { get; init; } = string.Empty;
    public int Rouleaux { get; init; }
    public double Metres { get; init; }
    /// <summary>Part des mètres de la référence, entre 0 et 1.</summary>
    public double Part { get; init; }
    public string? PhotoPath { get; init; }
    public string CouleurHex { get; init; } = string.Empty;
}

/// <summary>Un mouvement de stock d'un rouleau de la référence.</summary>
public class MouvementRefResume
{
    public DateTime Date { get; init; }
    public TypeMouvement Type { get; init; }
    public string CodeRouleau { get; init; } = string.Empty;
    public double Metres { get; init; }
    public string? Motif { get; init; }
}
