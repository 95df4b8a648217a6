using System.Windows.Controls;

namespace Obdatix.App.Views;

public partial class FournisseursView : UserControl
{
    public FournisseursView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is ViewModels.FournisseursViewModel vm)
        {
            ColonneDette.Visibility = vm.EstPatron ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}
