using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Bilan — états financiers.
/// </summary>
public partial class BilanView : UserControl
{
    /// <summary>Constructeur de la <see cref="BilanView"/>.</summary>
    public BilanView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
