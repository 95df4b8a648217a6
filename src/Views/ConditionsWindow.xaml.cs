using System.Windows;
using Obdatix.App.Resources;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre de lecture des « Conditions d'utilisation » et de
/// « Confidentialité » (textes de TextesLegaux). En arabe,
/// présentation en flux inversé.
/// </summary>
public partial class ConditionsWindow : Wpf.Ui.Controls.FluentWindow
{
    /// <summary>Constructeur de la <see cref="ConditionsWindow"/>.</summary>
    public ConditionsWindow()
    {
        InitializeComponent();
        // Texts are read once here; an open window does not follow a later language change.
        TxtCgu.Text = TextesLegaux.Cgu();
        TxtConfid.Text = TextesLegaux.Confidentialite();
        // Only Arabic changes the layout; other languages keep the default left-to-right flow.
        if (LangManager.EstArabe)
        {
            FlowDirection = FlowDirection.RightToLeft;
            TxtCgu.TextAlignment = TextAlignment.Right;
            TxtConfid.TextAlignment = TextAlignment.Right;
        }
    }

    private void Fermer_Click(object sender, RoutedEventArgs e) => Close();
}
