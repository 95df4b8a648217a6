using System.Globalization;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Obdatix.App.Comportements;

/// <summary>
/// Propriété jointe animant un compteur numérique : le texte du TextBlock passe de 0 à la
/// valeur cible en 800 ms (CubicEase) quand la propriété « Valeur » change.
/// Format défini par « Format » (attachée), défaut = « N0 ».
///
/// Usage :
///   &lt;TextBlock comportements:CompteurAnime.Valeur="{Binding CA}"
///               comportements:CompteurAnime.Format="N2"/&gt;
///
/// Mécanisme : interpolation 0 → valeurFinale via ValeurAnimeeProperty (animation attachée)
/// ; chaque tick met à jour TextBlock.Text avec la mise en forme courante.
/// </summary>
public static class CompteurAnime
{
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    /// <summary>Valeur cible (double). Déclenche l'animation à chaque changement.</summary>
    public static readonly DependencyProperty ValeurProperty =
        DependencyProperty.RegisterAttached(
            "Valeur", typeof(double), typeof(CompteurAnime),
            new PropertyMetadata(double.NaN, OnValeurChange));

    /// <summary>Format d'affichage en double précision (ex : "N0", "N2", "C").</summary>
    public static readonly DependencyProperty FormatProperty =
        DependencyProperty.RegisterAttached(
            "Format", typeof(string), typeof(CompteurAnime),
            new PropertyMetadata("N0"));

    /// <summary>Valeur interne animée — ne pas utiliser directement.</summary>
    private static readonly DependencyProperty ValeurAnimeeProperty =
        DependencyProperty.RegisterAttached(
            "ValeurAnimee", typeof(double), typeof(CompteurAnime),
            new PropertyMetadata(0.0, OnValeurAnimeeChange));

    public static double GetValeur(DependencyObject o) => (double)o.GetValue(ValeurProperty);
    public static void  SetValeur(DependencyObject o, double v)  => o.SetValue(ValeurProperty, v);

    public static string GetFormat(DependencyObject o) => (string)o.GetValue(FormatProperty);
    public static void   SetFormat(DependencyObject o, string v) => o.SetValue(FormatProperty, v);

    // Lors du changement de Valeur, lancer l'animation.
    private static void OnValeurChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a TextBlock with a real number animates; NaN, the default, leaves the text as it
        // is.
        if (d is not TextBlock tb || e.NewValue is not double finale || double.IsNaN(finale))
            return;

        // Valeur courante 0 (interne animée), puis tick.
        tb.Text = 0.0.ToString(GetFormat(tb), Fr);

        // A zero target starts no animation and stops a count still running, so it cannot
        // overwrite the 0.
        if (finale == 0.0)
        {
            // Montant nul : pas d'animation, 0 est déjà affiché.
            tb.BeginAnimation(ValeurAnimeeProperty, null);
            return;
        }

        // Créer l'animation.
        var anim = new DoubleAnimation
        {
            From              = 0.0,
            To                = finale,
            Duration          = TimeSpan.FromMilliseconds(800),
            EasingFunction    = new CubicEase { EasingMode = EasingMode.EaseOut },
        };

        // Replaces any count still running; the animated value drives the text through
        // OnValeurAnimeeChange.
        tb.BeginAnimation(ValeurAnimeeProperty, anim);
    }

    // Lors du changement de ValeurAnimee, mettre à jour TextBlock.Text.
    private static void OnValeurAnimeeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The format is read again at every tick, so changing Format during a count takes effect
        // at once.
        if (d is not TextBlock tb) return;
        // fr-FR formatting is forced, so thousands separators do not depend on the machine's
        // language.
        tb.Text = ((double)e.NewValue).ToString(GetFormat(tb), Fr);
    }
}
