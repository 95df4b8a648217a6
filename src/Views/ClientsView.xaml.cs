using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>Vue Clients.</summary>
public partial class ClientsView : UserControl
{
    /// <summary>Constructeur de la <see cref="ClientsView"/>.</summary>
    public ClientsView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
