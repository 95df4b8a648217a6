using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Obdatix.App.Comportements;

/// <summary>
/// Propriété jointe animant l’<b>entrée d’un élément dans les panneaux</b> :
/// apparition en fondu (opacité 0 → 1) couplée à un glissement vertical
/// (translation 16 → 0 px), easing cubic ease-out, durée 550 ms.
///
/// Usage :
/// <code>comportements:EntreeAnimee.Delai="0"</code>
/// Valeur = <c>double.NaN</c> (défaut) → pas d’animation, élément visible
/// immédiatement. La valeur est le délai en secondes avant de démarrer l’animation
/// (passée en <c>BeginTime</c>).
/// </summary>
public static class EntreeAnimee
{
    /// <summary>
    /// Délai en secondes avant de démarrer l’animation d’entrée. <c>double.NaN</c>
    /// (défaut) désactive l’animation — l’élément est visible immédiatement.
    /// </summary>
    public static readonly DependencyProperty DelaiProperty =
        DependencyProperty.RegisterAttached(
            "Delai", typeof(double), typeof(EntreeAnimee),
            new PropertyMetadata(double.NaN, OnDelaiChange));

    public static double GetDelai(DependencyObject o) => (double)o.GetValue(DelaiProperty);
    public static void SetDelai(DependencyObject o, double v) => o.SetValue(DelaiProperty, v);

    private static void OnDelaiChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // NaN, the default, leaves the element as it is; a delay of 0 still animates, with no
        // wait.
        if (d is not FrameworkElement element || e.NewValue is not double delai
            || double.IsNaN(delai)) return;

        // État initial avant le chargement : invisible.
        element.Opacity = 0;

        // The handler replaces the one of an earlier change, and the animation runs again at each
        // Loaded, for example after a template is reapplied.
        RoutedEventHandler chargement = (_, _) =>
        {
            // The delay is in seconds: 0.15 delays both animations by 150 ms.
            var debut = TimeSpan.FromSeconds(delai);
            var easing = new CubicEase { EasingMode = EasingMode.EaseOut };

            // Fondu d'apparition.
            var fondu = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(550),
                BeginTime = debut,
                EasingFunction = easing
            };
            element.BeginAnimation(UIElement.OpacityProperty, fondu);

            // Glissement vertical : 16 → 0 px. On préserve un éventuel
            // RenderTransform existant (ScaleTransform, RotateTransform…) en ne
            // le remplaçant que s’il est l’identité.
            if (element.RenderTransform == Transform.Identity)
            {
                var translation = new TranslateTransform(0, 16);
                element.RenderTransform = translation;
                translation.BeginAnimation(
                    TranslateTransform.YProperty,
                    new DoubleAnimation
                    {
                        From = 16,
                        To = 0,
                        Duration = TimeSpan.FromMilliseconds(550),
                        BeginTime = debut,
                        EasingFunction = easing
                    });
            }
        };
        element.Loaded -= (RoutedEventHandler?)element.GetValue(ChargementProperty);
        element.SetValue(ChargementProperty, chargement);
        element.Loaded += chargement;
    }

    private static readonly DependencyProperty ChargementProperty =
        DependencyProperty.RegisterAttached("Chargement", typeof(RoutedEventHandler), typeof(EntreeAnimee));

}
