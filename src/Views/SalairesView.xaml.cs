using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>Vue Salaires (onglet de Finance).</summary>
public partial class SalairesView : UserControl
{
    public SalairesView() => InitializeComponent();
}
