using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Obdatix.App.Comportements;

/// <summary>
/// Propriété jointe animant l’<b>apparition de la page entière</b> de façon subtile.
///
/// Usage :
/// <code>comportements:PageAnimee.Active="True"</code> sur la racine du
/// <c>DataTemplate</c> de la page (à chaque Loaded).
///
/// Animation :
/// <list type="bullet">
///   <item>Fondu d’apparition : opacité 0 → 1.</item>
///   <item>Translation verticale : 10 → 0 px.</item>
///   <item>Durée 350 ms, couplage via ease-out cubique.</item>
/// </list>
/// </summary>
public static class PageAnimee
{
    /// <summary>
    /// Active l’animation d’enter-page. Valeur <c>false</c> (défaut) = pas d’animation.
    /// </summary>
    public static readonly DependencyProperty ActiveProperty =
        DependencyProperty.RegisterAttached(
            "Active", typeof(bool), typeof(PageAnimee),
            new PropertyMetadata(false, OnActiveChange));

    public static bool GetActive(DependencyObject o) => (bool)o.GetValue(ActiveProperty);
    public static void SetActive(DependencyObject o, bool v) => o.SetValue(ActiveProperty, v);

    private static void OnActiveChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a change to true acts; setting false later does not undo an animation already
        // hooked up.
        if (d is not FrameworkElement element || e.NewValue is not true) return;

        element.Opacity = 0;

        // Runs at every Loaded, so the page animates again each time it is shown.
        element.Loaded += (_, _) =>
        {
            var duree = TimeSpan.FromMilliseconds(350);
            var easing = new CubicEase { EasingMode = EasingMode.EaseOut };

            element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = duree,
                EasingFunction = easing
            });

            // The slide is skipped when a transform is already set, as in EntreeAnimee.
            if (element.RenderTransform == Transform.Identity)
            {
                var translation = new TranslateTransform(0, 10);
                element.RenderTransform = translation;
                translation.BeginAnimation(
                    TranslateTransform.YProperty,
                    new DoubleAnimation
                    {
                        From = 10,
                        To = 0,
                        Duration = duree,
                        EasingFunction = easing
                    });
            }
        };
    }
}
