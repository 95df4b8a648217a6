using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>Vue Clients.</summary>
public partial class ClientsView : UserControl
{
    public ClientsView()
    {
        InitializeComponent();
    }
}
