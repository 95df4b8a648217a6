using System.Windows;
using System.Windows.Controls;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Views;

public partial class ParametresView : UserControl
{
    public ParametresView()
    {
        InitializeComponent();
    }

    private async void OnAjouterEmploye(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ParametresViewModel vm)
        {
            return;
        }

        await vm.AjouterEmployeAsync(NouvelEmployeMdp.Password);
        NouvelEmployeMdp.Password = string.Empty;
    }

    private async void OnReinitialiserEmploye(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ParametresViewModel vm)
        {
            return;
        }

        await vm.ReinitialiserEmployeAsync(ReinitEmployeMdp.Password);
        ReinitEmployeMdp.Password = string.Empty;
    }

    /// <summary>Les boîtes de choix de fichier restent ici ; le chemin choisi passe au view model.</summary>
    private async void OnExporter(object sender, RoutedEventArgs e)
    {
        var dialogue = new Microsoft.Win32.SaveFileDialog { Filter = "ZIP|*.zip", FileName = $"obdatix-{DateTime.Now:yyyyMMdd}.zip" };
        if (DataContext is ParametresViewModel vm && dialogue.ShowDialog() == true) await vm.ExporterAsync(dialogue.FileName);
    }

    private void OnRestaurer(object sender, RoutedEventArgs e)
    {
        var dialogue = new Microsoft.Win32.OpenFileDialog { Filter = "ZIP|*.zip" };
        if (DataContext is ParametresViewModel vm && dialogue.ShowDialog() == true) vm.Restaurer(dialogue.FileName);
    }
}
