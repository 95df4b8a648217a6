using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdatix.App.ViewModels;
using Obdatix.App.Services;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre de création du premier administrateur : identifiant,
/// mot de passe par PasswordBox (jamais bindé), conditions
/// d'utilisation / confidentialité consultables.
/// </summary>
public partial class CompteSetupWindow : Wpf.Ui.Controls.FluentWindow
{
    /// <summary>Constructeur de la <see cref="CompteSetupWindow"/>.</summary>
    public CompteSetupWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;

        // Saisie alphanumérique obligatoire (sans espace).
        foreach (var box in new UIElement[] { IdentifiantBox, MotDePasse, Confirmation })
        {
            // PreviewTextInput sees typing only; pasting bypasses it, hence the separate pasting
            // handler.
            box.PreviewTextInput += BloquerNonAlphaNum;
            DataObject.AddPastingHandler(box, CollerAlphaNum);
        }
    }

    // Bloque toute saisie non alphanumérique.
    private static void BloquerNonAlphaNum(object sender, TextCompositionEventArgs e)
    {
        // Handled true discards the whole composition, so the text never reaches the box.
        e.Handled = !Validations.EstAlphaNum(e.Text);
    }

    // Empêche le collage d'une valeur non conforme.
    private static void CollerAlphaNum(object sender, DataObjectPastingEventArgs e)
    {
        if (e.DataObject.GetDataPresent(DataFormats.UnicodeText))
        {
            var texte = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            if (texte != null && Validations.EstAlphaNum(texte)) return;
        }
        // Data that is not Unicode text, or text failing the check, cancels the entire paste;
        // nothing is filtered partially.
        e.CancelCommand();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is CompteSetupViewModel old)
            old.Termine -= OnTermine;
        if (e.NewValue is CompteSetupViewModel vm)
            vm.Termine += OnTermine;
    }

    private async void OnCreer(object sender, RoutedEventArgs e)
    {
        // If the DataContext is not this model, the click does nothing.
        if (DataContext is CompteSetupViewModel vm)
            // PasswordBox non bindé : on lit sa propriété au clic.
            await vm.ValiderAsync(MotDePasse.Password, Confirmation.Password);
    }

    private void OuvrirConditions(object sender, RoutedEventArgs e)
    {
        // Owner keeps the conditions above this window; ShowDialog blocks until they are closed.
        new ConditionsWindow { Owner = this }.ShowDialog();
    }

    private void OnTermine(bool cree)
    {
        // Requires ShowDialog; the caller reads true only when the account was created.
        DialogResult = cree;
        Close();
    }
}
