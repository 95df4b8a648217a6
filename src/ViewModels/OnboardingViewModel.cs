/*
 * Collects the company details at first start, pre-filled from the stored settings. Saving
 * requires a name and checks phone and email only when they are filled. It then overwrites those
 * fields on freshly read settings, marks onboarding done in the UI settings and raises
 * Termine(true). Quitter raises Termine(false) without saving anything.
 */
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Coordonnées de la société, saisies au premier démarrage.</summary>
public partial class OnboardingViewModel : ObservableObject
{
    private readonly IParametresService _parametres;

    [ObservableProperty] private string _nom = string.Empty;
    [ObservableProperty] private string _adresse = string.Empty;
    [ObservableProperty] private string _telephone = string.Empty;
    [ObservableProperty] private string _email = string.Empty;
    [ObservableProperty] private string _nif = string.Empty;
    [ObservableProperty] private string _rc = string.Empty;
    [ObservableProperty] private string _nis = string.Empty;
    [ObservableProperty] private string _ai = string.Empty;
    [ObservableProperty] private decimal _tauxTva;
    [ObservableProperty] private string? _messageErreur;

    /// <summary>true = coordonnées enregistrées.</summary>
    public event Action<bool>? Termine;

    public OnboardingViewModel(IParametresService parametres)
    {
        _parametres = parametres;
    }

    /// <summary>Reprend ce qui est déjà enregistré.</summary>
    public async Task ChargerAsync()
    {
        // Null optional fields become empty strings for the form. Vide turns blanks back into null
        // when saving.
        var p = await _parametres.GetAsync();
        (Nom, Adresse, Telephone, Email) = (p.Nom, p.Adresse ?? "", p.Telephone ?? "", p.Email ?? "");
        (Nif, Rc, Nis, Ai, TauxTva) = (p.NIF ?? "", p.RC ?? "", p.NIS ?? "", p.AI ?? "", p.TauxTvaParDefaut);
    }

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        // The previous error is cleared first. Each check returns at its first failure, so only
        // one message shows at a time.
        MessageErreur = null;
        if (string.IsNullOrWhiteSpace(Nom)) { MessageErreur = Lang.Get("Onb_NomRequis"); return; }
        if (!string.IsNullOrWhiteSpace(Telephone) && !Validations.EstTelephone(Telephone)) { MessageErreur = Lang.Get("Onb_TelephoneInvalide"); return; }
        if (!string.IsNullOrWhiteSpace(Email) && !Validations.EstEmail(Email)) { MessageErreur = Lang.Get("Onb_EmailInvalide"); return; }

        // The settings are read again and only these fields are overwritten, so other stored
        // values are kept as the service returned them.
        var p = await _parametres.GetAsync();
        p.Nom = Nom.Trim();
        p.Adresse = Vide(Adresse);
        p.Telephone = Vide(Telephone);
        p.Email = Vide(Email);
        p.NIF = Vide(Nif);
        p.RC = Vide(Rc);
        p.NIS = Vide(Nis);
        p.AI = Vide(Ai);
        p.TauxTvaParDefaut = TauxTva;
        await _parametres.EnregistrerAsync(p);
        // The flag is set only after the settings save completes. If that save throws, onboarding
        // is not marked done and Termine is not raised.
        UiSettingsStore.Courant.OnboardingFait = true;
        UiSettingsStore.Enregistrer();
        Termine?.Invoke(true);
    }

    [RelayCommand]
    private void Quitter() => Termine?.Invoke(false);

    /// <summary>
    /// For example, "   " becomes null and " 12 rue " becomes "12 rue".
    /// </summary>
    private static string? Vide(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
}
