using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Finance.
/// </summary>
public partial class FinanceView : UserControl
{
    public FinanceView()
    {
        InitializeComponent();
    }
}
