using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Finance.
/// </summary>
public partial class FinanceView : UserControl
{
    /// <summary>Constructeur de la <see cref="FinanceView"/>.</summary>
    public FinanceView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
