using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Création du compte du patron au premier démarrage, avec l'accord aux conditions.</summary>
public partial class CompteSetupViewModel : ObservableObject
{
    private readonly IAuthService _auth;

    [ObservableProperty] private string _identifiant = string.Empty;
    [ObservableProperty] private bool _conditionsAcceptees;
    [ObservableProperty] private string? _messageErreur;

    /// <summary>true = compte créé et connecté.</summary>
    public event Action<bool>? Termine;

    public CompteSetupViewModel(IAuthService auth)
    {
        _auth = auth;
    }

    /// <summary>Les règles s'appliquent dans l'ordre et s'arrêtent au premier refus.</summary>
    public async Task ValiderAsync(string motDePasse, string confirmation)
    {
        // Any error from the previous attempt is cleared first.
        MessageErreur = null;
        if (!Validations.EstAlphaNum(Identifiant)) { MessageErreur = Lang.Get("Compte_IdentifiantInvalide"); return; }
        // The password must be alphanumeric and at least 4 characters long.
        if (!Validations.EstAlphaNum(motDePasse) || motDePasse.Length < 4) { MessageErreur = Lang.Get("Compte_MdpInvalide"); return; }
        if (motDePasse != confirmation) { MessageErreur = Lang.Get("Msg_MdpPasMatch"); return; }
        if (!ConditionsAcceptees) { MessageErreur = Lang.Get("Compte_ConditionsRequises"); return; }

        // The version of the legal texts accepted is stored with the account.
        await _auth.CreerCompteAsync(Identifiant, motDePasse, RoleUtilisateur.Patron, TextesLegaux.Version);
        // The account logs in at once with the same credentials. Termine is never raised with
        // false here.
        var (ok, message) = await _auth.ConnexionAsync(Identifiant, motDePasse);
        if (ok) Termine?.Invoke(true);
        else MessageErreur = message;
    }
}
