using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Obdatix.App.Comportements;

/// <summary>
/// Propriété jointe animant le dessin d’une barre (graphique à barres) par
/// <b>échelle verticale 0 → 1</b>, ancrée en bas de la barre
/// (<c>RenderTransformOrigin="0.5,1"</c>) — easing CubicEase EaseOut, durée 500 ms.
///
/// Usage :
/// <code>comportements:ScaleAnimee.DelaiY="0"</code>
/// Valeur <c>double.NaN</c> (défaut) → pas d’animation, barre visible immédiatement.
///
/// Un cas symétrique <c>DelaiX</c> existe pour usage horizontal (échelle 0 → 1 en 700 ms,
/// ancré à gauche : <c>RenderTransformOrigin="0,0.5"</c>).
///
/// Le <see cref="ScaleTransform"/> est posé par la propriété elle-même ; le
/// <c>RenderTransformOrigin</c> de la barre doit déjà être posé sur l’axe de combinaison.
/// </summary>
public static class ScaleAnimee
{
    /// <summary>
    /// Délai en secondes avant de démarrer l’animation de l’axe vertical (défaut <c>double.NaN</c> = aucune animation).
    /// </summary>
    public static readonly DependencyProperty DelaiYProperty =
        DependencyProperty.RegisterAttached(
            "DelaiY", typeof(double), typeof(ScaleAnimee),
            new PropertyMetadata(double.NaN, OnDelaiYChange));

    /// <summary>
    /// Délai en secondes avant de démarrer l’animation de l’axe horizontal (défaut <c>double.NaN</c> = aucune animation).
    /// </summary>
    public static readonly DependencyProperty DelaiXProperty =
        DependencyProperty.RegisterAttached(
            "DelaiX", typeof(double), typeof(ScaleAnimee),
            new PropertyMetadata(double.NaN, OnDelaiXChange));

    /// <summary>Valeur du <see cref="DelaiYProperty"/>, ou <c>double.NaN</c> s’il n’est pas défini.</summary>
    public static double GetDelaiY(DependencyObject o) => (double)o.GetValue(DelaiYProperty);

    /// <summary>Positionne le <see cref="DelaiYProperty"/>.</summary>
    public static void SetDelaiY(DependencyObject o, double v) => o.SetValue(DelaiYProperty, v);

    /// <summary>Valeur du <see cref="DelaiXProperty"/>, ou <c>double.NaN</c> s’il n’est pas défini.</summary>
    public static double GetDelaiX(DependencyObject o) => (double)o.GetValue(DelaiXProperty);

    /// <summary>Positionne le <see cref="DelaiXProperty"/>.</summary>
    public static void SetDelaiX(DependencyObject o, double v) => o.SetValue(DelaiXProperty, v);

    private static void OnDelaiYChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The vertical axis takes 500 ms and the horizontal axis 700 ms.
        Brancher(d, e, axeY: true, dureeMs: 500);
    }

    private static void OnDelaiXChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        Brancher(d, e, axeY: false, dureeMs: 700);
    }

    /// <summary>
    /// Shared by both axes; only the scaled axis and the duration differ.
    /// </summary>
    private static void Brancher(DependencyObject d, DependencyPropertyChangedEventArgs e,
        bool axeY, int dureeMs)
    {
        // NaN, the default, means no animation and no transform.
        if (d is not FrameworkElement barre || e.NewValue is not double delai
            || double.IsNaN(delai)) return;

        // État initial : scale 0 sur l'axe — la barre reste invisible jusqu'à
        // ce que l'animation se mette en route.
        var echelle = new ScaleTransform(
            scaleX: axeY ? 1 : 0,
            scaleY: axeY ? 0 : 1);
        // This replaces any existing RenderTransform, so rotations or translations on the bar are
        // lost.
        barre.RenderTransform = echelle;

        // The ScaleTransform is captured here, so each Loaded replays the growth from 0 to 1.
        RoutedEventHandler chargement = (_, _) =>
        {
            var animation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(dureeMs),
                BeginTime = TimeSpan.FromSeconds(delai),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            // If DelaiX and DelaiY are both set, the second one set replaces the other's
            // transform and handler.
            echelle.BeginAnimation(
                axeY ? ScaleTransform.ScaleYProperty : ScaleTransform.ScaleXProperty,
                animation);
        };
        // Only the latest handler stays, so a bound delay that changes adds none.
        barre.Loaded -= (RoutedEventHandler?)barre.GetValue(ChargementProperty);
        barre.SetValue(ChargementProperty, chargement);
        barre.Loaded += chargement;
    }

    private static readonly DependencyProperty ChargementProperty =
        DependencyProperty.RegisterAttached("Chargement", typeof(RoutedEventHandler), typeof(ScaleAnimee));
}
