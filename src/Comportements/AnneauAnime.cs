using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Obdatix.App.Comportements;

/// <summary>
/// Propriété jointe (attached property) qui anime un anneau de progression
/// (<see cref="Ellipse"/>) de 0 vers un pourcentage cible.
/// </summary>
/// <remarks>
/// Quand <see cref="PourcentProperty"/> change, la valeur est rebindée sur
/// <see cref="PourcentAnimeProperty"/> via une animation <see cref="DoubleAnimation"/> :
/// durée de 900 ms, délai de démarrage de 300 ms, easing cubic ease-out.
///
/// L’animation manipule directement le <c>StrokeDashArray</c> de l’anneau à chaque frame
/// via <see cref="Appliquer(Ellipse, double)"/>.
/// </remarks>
public static class AnneauAnime
{
    // Circonférence du cercle de base (défaut 25.58)
    public static readonly DependencyProperty CirconferenceProperty =
        DependencyProperty.RegisterAttached(
            "Circonference", typeof(double), typeof(AnneauAnime),
            new PropertyMetadata(25.58));

    public static double GetCirconference(DependencyObject o) => (double)o.GetValue(CirconferenceProperty);
    public static void SetCirconference(DependencyObject o, double v) => o.SetValue(CirconferenceProperty, v);

    // Valeur cible
    public static readonly DependencyProperty PourcentProperty =
        DependencyProperty.RegisterAttached(
            "Pourcent", typeof(double), typeof(AnneauAnime),
            new PropertyMetadata(double.NaN, OnPourcentChange));

    public static double GetPourcent(DependencyObject o) => (double)o.GetValue(PourcentProperty);
    public static void SetPourcent(DependencyObject o, double v) => o.SetValue(PourcentProperty, v);

    // Valeur animée (privée, pour l'animation DashArray)
    private static readonly DependencyProperty PourcentAnimeProperty =
        DependencyProperty.RegisterAttached(
            "PourcentAnime", typeof(double), typeof(AnneauAnime),
            new PropertyMetadata(0.0, OnPourcentAnimeChange));

    /// <summary>
    /// NaN is the default value, so an unset ring is never animated, and only an Ellipse takes
    /// part.
    /// </summary>
    private static void OnPourcentChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Ellipse ellipse || e.NewValue is not double pct || double.IsNaN(pct)) return;

        // Animation DashArray de 0 → pct
        var anim = new DoubleAnimation
        {
            From = 0.0,
            To = pct,
            Duration = TimeSpan.FromMilliseconds(900),
            BeginTime = TimeSpan.FromMilliseconds(300),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
        };

        // Each new value restarts from 0 after the 300 ms delay and replaces any animation still
        // running on the same ring.
        ellipse.BeginAnimation(PourcentAnimeProperty, anim);
    }

    /// <summary>
    /// Called on every animation frame, so the dash array follows the eased value.
    /// </summary>
    private static void OnPourcentAnimeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Ellipse ellipse) return;
        Appliquer(ellipse, (double)e.NewValue);
    }

    /// <summary>
    /// Circonference must match the drawn ring; with the default 25.58, a value of 40 gives an arc
    /// of 10.23.
    /// </summary>
    private static void Appliquer(Ellipse ellipse, double pct)
    {
        double total = GetCirconference(ellipse);
        double arc = System.Math.Clamp(pct, 0, 100) / 100.0 * total;
        // Using the circumference as the gap leaves exactly one dash visible around the ring.
        ellipse.StrokeDashArray = new DoubleCollection { arc, total };
    }
}
