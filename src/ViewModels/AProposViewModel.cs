/*
 * Supplies the about window with bindable version and contact fields, reading the version from the
 * running assembly once, at construction.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Obdatix.App.ViewModels;

/// <summary>ViewModel de la fenêtre « À propos » : version de l'application et crédits.</summary>
public partial class AProposViewModel : ObservableObject
{
    [ObservableProperty] private string _version;
    [ObservableProperty] private string _createur = "Auteur Exemple";
    [ObservableProperty] private string _telephone = "0000000000";
    [ObservableProperty] private string _email = "contact@auteur.example";

    public AProposViewModel()
    {
        var v = Assembly.GetExecutingAssembly().GetName().Version;
        _version = v is null ? "1.0" : $"{v.Major}.{v.Minor}.{v.Build}";
    }
}
