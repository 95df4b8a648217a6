/*
 * Code-behind of the stock screen; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Obdatix.App.Views;

public partial class StockView : UserControl
{
    public StockView()
    {
        InitializeComponent();
    }
}
