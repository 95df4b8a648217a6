/*
 * Builds a localized thank-you line describing the license once, at construction, and raises
 * DemandeFermeture when closed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Services;
using Obdatix.App.Resources;

namespace Obdatix.App.ViewModels;

public partial class RemerciementViewModel : ObservableObject
{
    public event Action? DemandeFermeture;

    [ObservableProperty]
    private string _detailLicence = string.Empty;

    public RemerciementViewModel(ILicenseService license)
    {
        var infos = license.InfosLicence();
        // A perpetual license wins over any expiry date. Otherwise the date prints as
        // day/month/year, and with neither the generic subtitle is shown.
        DetailLicence = infos.Perpetuelle
            ? Lang.Get("Merci_Perpetuelle")
            : infos.Expiration is { } expiration
                ? $"{Lang.Get("Merci_ExpireLe")} {expiration:dd/MM/yyyy}"
                : Lang.Get("Merci_SousTitre");
    }

    [RelayCommand]
    private void Fermer() => DemandeFermeture?.Invoke();
}
