using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Dettes — Fournisseurs.
/// </summary>
public partial class DettesView : UserControl
{
    /// <summary>Constructeur de la <see cref="DettesView"/>.</summary>
    public DettesView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
