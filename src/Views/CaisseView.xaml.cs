using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Caisse.
/// </summary>
public partial class CaisseView : UserControl
{
    /// <summary>Constructeur de la <see cref="CaisseView"/>.</summary>
    public CaisseView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
