using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Obdatix.App.Converters;

/// <summary>
/// Convertit un pourcentage (0..100) en DoubleCollection compatible avec
/// <c>StrokeDashArray</c> d’un <c>Ellipse</c> (jauge/cercle de progression).
/// </summary>
/// <remarks>
/// Le pourcentage est borné à [0;100] avant la conversion. Le total de référence
/// est fixé à 29.845 (rayon 4,75 → circonférence 2π×4,75 ≈ 29.845).
/// L’optionnel <c>parameter</c> permet de surcharger ce total (tests unitaires,
/// cas particuliers).
/// </remarks>
public class PourcentageVersArc : IValueConverter
{
    /// <summary>
    /// Circonférence du cercle de référence (rayon 4,75 × 2π) utilisée par défaut.
    /// </summary>
    private const double TotalParDefaut = 29.845;

    /// <summary>
    /// Convertit le pourcentage en DoubleCollection [valeur courante ; gap]
    /// compatible avec StrokeDashArray.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only double and int are read; a decimal, float or null percentage draws an empty arc.
        double pct = value switch
        {
            double d => d,
            int i => i,
            _ => 0.0
        };

        // Keeps the arc inside the circle: 150 draws a full ring and -5 draws nothing.
        pct = System.Math.Clamp(pct, 0.0, 100.0);

        // Le param permet de surcharger le total au cas où un calcul légèrement
        // différent serait requis (tests unitaires).
        double total = TotalParDefaut;
        // The override is parsed with the invariant culture, so "30.5" works and "30,5" is
        // ignored, leaving the default total.
        if (parameter is string s &&
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var surcharge))
            total = surcharge;

        // With the default total, 50 % gives 0.5 × 29.845 ≈ 14.92 dash units.
        double arc = pct / 100.0 * total;
        // The 10000 gap is far longer than the stroke, so only the first dash is ever drawn and it
        // never repeats.
        return new DoubleCollection { arc, 10000 };
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
