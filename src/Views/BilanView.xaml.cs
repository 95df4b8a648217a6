using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Bilan — états financiers.
/// </summary>
public partial class BilanView : UserControl
{
    public BilanView()
    {
        InitializeComponent();
    }
}
