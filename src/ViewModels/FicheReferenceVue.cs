/*
 * Turns a FicheReferenceDetail into values ready for binding: frozen brushes, textures,
 * star-weighted grid lengths and French-formatted texts. The constructor does all the work once,
 * and its results are read-only afterwards; the remaining properties read straight through to
 * Detail. Each range becomes a row with its own stock bar. The first four ranges also fill the
 * stock segment and its legend. Each arrival gets a settled/unsettled split, and the sales ratios
 * become sparkline bars.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Une gamme de la fiche référence (vue) : nuancier, part du stock (jauge) et part dans le segment.</summary>
public class GammeVueItem
{
    public string Chip { get; init; } = "";
    public string Nom { get; init; } = "";
    public string DetailTexte { get; init; } = "";
    /// <summary>
    /// By default the whole width goes to the filled part until the constructor sets both weights.
    /// </summary>
    public GridLength PartA { get; init; } = new(1, GridUnitType.Star);
    public GridLength PartB { get; init; } = new(0, GridUnitType.Star);
    public ImageSource? Photo { get; init; }
    public Brush? FondRayures { get; init; }
}

/// <summary>Un arrivage de la fiche référence (vue) : part du volume réglé et tissu utilisé.</summary>
public class ArrivageVueItem
{
    public ArrivageRefResume Source { get; init; } = null!;
    public GridLength RegleA { get; init; } = new(1, GridUnitType.Star);
    public GridLength RegleB { get; init; } = new(0, GridUnitType.Star);
}

/// <summary>Ligne de légende du segment : une entrée = couleur + nom + pourcentage.</summary>
public sealed class LegendeGammeItem(Brush couleur, string nom, string pourcentageTexte)
{
    public Brush Couleur { get; } = couleur;
    public string Nom { get; } = nom;
    public string PourcentageTexte { get; } = pourcentageTexte;
}

/// <summary>Mini-barre de la sparkline : hauteur calculée depuis le ratio max, opacité fixe ou
/// renforcée pour la dernière.</summary>
public sealed class BarreVenteItem(double hauteurPx, bool derniere, double opaciteBase)
{
    public double Hauteur { get; } = hauteurPx;
    /// <summary>
    /// The last bar is always fully opaque, whatever base opacity it was given.
    /// </summary>
    public double Opacite { get; } = derniere ? 1.0 : opaciteBase;
}

/// <summary>
/// Couche d'affichage de <see cref="FicheReferenceDetail"/> : fabrique les couleurs, photo, motif
/// rayures et la décomposition pour le segment de stock. Pure présentation.
/// </summary>
public class FicheReferenceVue
{
    /// <summary>Culture française — séparateur décimal/millier pour les nombres affichés.</summary>
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    public FicheReferenceVue(FicheReferenceDetail d)
    {
        Detail = d;
        // A photo texture is built only when PhotoPath is non-null, keyed with a "photo:" prefix.
        Photo = d.PhotoPath is { } ph ? TextureTissu.Pour("photo:" + ph) : null;
        FondRayures = TextureTissu.RayuresPour(d.CouleurHex);
        NbGammesTexte = $"{d.Gammes.Count} {Lang.Get("FicheRef_GammeUnite")}";
        foreach (var g in d.Gammes)
        {
            Gammes.Add(new GammeVueItem
            {
                Chip = g.Chip,
                Nom = g.Nom,
                DetailTexte = $"{g.Rouleaux} {Lang.Get("Commun_Rouleaux")} · {g.Metres.ToString("N0", Fr)} {Lang.Metre}",
                PartA = new GridLength(Math.Max(0.001, g.Part), GridUnitType.Star),
                PartB = new GridLength(Math.Max(0.001, 1 - g.Part), GridUnitType.Star),
                Photo = g.PhotoPath is { } p ? TextureTissu.Pour("photo:" + p) : null,
                FondRayures = TextureTissu.RayuresPour(g.CouleurHex),
            });
        }

        // Slots for missing ranges get weight 0 and a transparent brush, so fewer than four ranges
        // leave empty slots.
        Seg1 = Segment(0); SegBrush1 = Brush(0);
        Seg2 = Segment(1); SegBrush2 = Brush(1);
        Seg3 = Segment(2); SegBrush3 = Brush(2);
        Seg4 = Segment(3); SegBrush4 = Brush(3);
        // Only the first four parts count. Parts 0.4, 0.3, 0.1, 0.1 and 0.1 give 0.9 shown and a
        // remainder of 0.1.
        var partsAffichees = d.Gammes.Take(4).Sum(g => g.Part);
        // With no ranges the remainder is 1, so the bar shows only the remainder. An overshoot
        // above 1 is clamped to 0.
        SegReste = new GridLength(d.Gammes.Count == 0 ? 1 : Math.Max(0, 1 - partsAffichees), GridUnitType.Star);

        foreach (var (g, i) in d.Gammes.Take(4).Select((g, i) => (g, i)))
            Legende.Add(new LegendeGammeItem(Brush(i), g.Nom, Math.Round(g.Part * 100).ToString("0", Fr) + " %"));

        foreach (var a in d.Arrivages)
        {
            Arrivages.Add(new ArrivageVueItem
            {
                Source = a,
                RegleA = new GridLength(Math.Max(0.001, a.PctRegle), GridUnitType.Star),
                RegleB = new GridLength(Math.Max(0.001, 1 - a.PctRegle), GridUnitType.Star),
            });
        }

        // Zero counts as a rise. For example, -12 gives "▼ 12 %", and a null delta gives empty
        // text.
        DeltaTexte = d.DeltaPct is { } dp
            ? (dp >= 0 ? "▲ " : "▼ ") + Math.Abs(dp).ToString("0", Fr) + " %"
            : string.Empty;
        // Each ratio is scaled to 34 px with a 3 px floor, so 0.5 gives 17 px and 0 gives 3 px.
        // Bars alternate between 0.35 and 0.45 opacity by index.
        for (int i = 0; i < d.SparkRatios.Count; i++)
            Spark.Add(new BarreVenteItem(
                hauteurPx: Math.Max(3, d.SparkRatios[i] * 34),
                derniere: i == d.SparkRatios.Count - 1,
                opaciteBase: i % 2 == 0 ? 0.35 : 0.45));

        return;

        // Builds a brush from the range's hex colour and freezes it so it can no longer change. A
        // string the converter cannot parse throws.
        Brush Brush(int i)
        {
            if (d.Gammes.Count <= i) return Brushes.Transparent;
            var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(d.Gammes[i].CouleurHex));
            b.Freeze();
            return b;
        }

        // A negative part is clamped to 0, and an index past the last range gives 0.
        GridLength Segment(int i) => new(d.Gammes.Count > i ? Math.Max(0, d.Gammes[i].Part) : 0,
            GridUnitType.Star);
    }

    public FicheReferenceDetail Detail { get; }

    public ImageSource? Photo { get; }
    public bool APhoto => Photo is not null;
    public Brush? FondRayures { get; }

    public double StockValeur => Detail.StockRestant;
    public double RouleauxValeur => Detail.Rouleaux;
    /// <summary>
    /// The total is converted to double for display.
    /// </summary>
    public double ValeurTotaleValeur => (double)Detail.ValeurTotale;
    public bool AGammes => Gammes.Count > 0;
    public List<GammeVueItem> Gammes { get; } = [];
    public string NbGammesTexte { get; }
    public GridLength Seg1 { get; }
    public GridLength Seg2 { get; }
    public GridLength Seg3 { get; }
    public GridLength Seg4 { get; }
    public GridLength SegReste { get; }
    public Brush SegBrush1 { get; } = Brushes.Transparent;
    public Brush SegBrush2 { get; } = Brushes.Transparent;
    public Brush SegBrush3 { get; } = Brushes.Transparent;
    public Brush SegBrush4 { get; } = Brushes.Transparent;
    public List<LegendeGammeItem> Legende { get; } = [];
    public List<ArrivageVueItem> Arrivages { get; } = [];

    public bool AArrivages => Arrivages.Count > 0;
    public bool AMouvements => Detail.Mouvements.Count > 0;
    public double Ventes30Valeur => Detail.Ventes30j;
    /// <summary>
    /// True only when DeltaPct has a value of 0 or more. A null delta gives false.
    /// </summary>
    public bool DeltaPositif => Detail.DeltaPct is >= 0;
    public string DeltaTexte { get; }
    public List<BarreVenteItem> Spark { get; } = [];
}
