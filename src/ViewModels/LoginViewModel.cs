/*
 * Handles the login screen. It lists accounts with localized role labels and preselects the first
 * one, and the selected account drives Identifiant. ConnecterAsync checks that the fields are
 * filled, asks the auth service to log in and raises Termine(true) on success. ReinitialiserAsync
 * checks the identifier, the presence and validity of the licence key, the password length and the
 * confirmation in that order, and resets the password only if all pass. Quitter raises
 * Termine(false). Passwords arrive as method arguments and are never kept in properties.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Comptes proposés par la sélection automatique à l'ouverture.</summary>
public record CompteConnexion(string Identifiant, string RoleLibelle);

/// <summary>Écran de connexion / initialisation.</summary>
public partial class LoginViewModel : ObservableObject
{
    private readonly IAuthService _auth;
    private readonly ILicenseService _license;   // gardient de la réinitialisation

    [ObservableProperty] private string _identifiant = string.Empty;
    [ObservableProperty] private string? _messageErreur;
    [ObservableProperty] private string? _messageInfo;
    /// <summary>
    /// Switched by BasculerReinitialisation and set back to false after a successful reset.
    /// </summary>
    [ObservableProperty] private bool _modeReinitialisation;
    [ObservableProperty] private string _cleLicence = string.Empty;

    /// <summary>Comptes de connexion affichés dans la liste déroulante.</summary>
    public ObservableCollection<CompteConnexion> Comptes { get; } = new();

    [ObservableProperty] private CompteConnexion? _compteSelectionne;

    /// <summary>
    /// Raised with true after a successful login and with false by Quitter.
    /// </summary>
    public event Action<bool>? Termine; // true = connexion OK

    public LoginViewModel(IAuthService auth, ILicenseService license)
    {
        _auth = auth;
        _license = license;
    }

    public async Task ChargerComptesAsync()
    {
        Comptes.Clear();
        // Any role other than Patron gets the seller label.
        foreach (var u in await _auth.ListerComptesAsync())
            Comptes.Add(new CompteConnexion(u.Identifiant, u.Role == RoleUtilisateur.Patron ? Obdatix.App.Resources.Lang.Get("Role_Patron") : Obdatix.App.Resources.Lang.Get("Role_Vendeur")));
        // With no accounts this is null, which leaves Identifiant empty through
        // OnCompteSelectionneChanged.
        CompteSelectionne = Comptes.FirstOrDefault(); // pré-sélection, prête pour Entrée
    }

    // L'identifiant suit le compte sélectionné.
    partial void OnCompteSelectionneChanged(CompteConnexion? value)
        => Identifiant = value?.Identifiant ?? string.Empty;

    public async Task ConnecterAsync(string motDePasse)
    {
        MessageErreur = null;
        // A whitespace-only identifier is rejected, but the password is only checked for being
        // empty.
        if (string.IsNullOrWhiteSpace(Identifiant) || string.IsNullOrEmpty(motDePasse))
        {
            MessageErreur = Obdatix.App.Resources.Lang.Get("Msg_SaisirIdMdp");
            return;
        }

        var (ok, message) = await _auth.ConnexionAsync(Identifiant, motDePasse);
        // On failure the service's own message is shown and Termine is not raised.
        if (ok) Termine?.Invoke(true);
        else MessageErreur = message;
    }

    /// <summary>
    /// The first check that fails sets MessageErreur and returns, so the auth service is only
    /// called once every check has passed.
    /// </summary>
    public async Task ReinitialiserAsync(string nouveauMotDePasse, string confirmation)
    {
        MessageErreur = null;
        MessageInfo = null;
        if (string.IsNullOrWhiteSpace(Identifiant))
        {
            MessageErreur = Obdatix.App.Resources.Lang.Get("Msg_SaisirIdReinit");
            return;
        }
        // Barrière du fonctionnement offline : la réinitialisation exige la
        // possession du logiciel, prouvée par la clé d'identité de licence.
        if (string.IsNullOrWhiteSpace(CleLicence))
        {
            MessageErreur = Obdatix.App.Resources.Lang.Get("Msg_SaisirCleIdentite");
            return;
        }
        // The key is verified before any password rule is checked; when the service gives no
        // message, a fixed fallback text is shown.
        var (cleOk, cleMessage) = _license.VerifierCle(CleLicence);
        if (!cleOk)
        {
            MessageErreur = cleMessage ?? "Clé de licence invalide.";
            return;
        }
        // "abc" (3 characters) is rejected and "abcd" passes.
        if (string.IsNullOrEmpty(nouveauMotDePasse) || nouveauMotDePasse.Length < 4)
        {
            MessageErreur = Obdatix.App.Resources.Lang.Get("Msg_NouveauMdpMin4");
            return;
        }
        if (nouveauMotDePasse != confirmation)
        {
            MessageErreur = Obdatix.App.Resources.Lang.Get("Msg_MdpPasMatch");
            return;
        }

        var (ok, message) = await _auth.ReinitialiserMotDePasseAsync(Identifiant, nouveauMotDePasse);
        if (!ok) { MessageErreur = message; return; }

        // The key is cleared only after success, so after a failure the key the user typed is
        // still there.
        CleLicence = string.Empty;
        ModeReinitialisation = false;
        MessageInfo = "Mot de passe réinitialisé. Vous pouvez vous connecter.";
    }

    [RelayCommand]
    private void BasculerReinitialisation()
    {
        // Clearing both messages keeps an error from one mode from lingering in the other.
        ModeReinitialisation = !ModeReinitialisation;
        MessageErreur = null;
        MessageInfo = null;
    }

    /// <summary>
    /// Signals that the screen closed without logging in.
    /// </summary>
    [RelayCommand]
    private void Quitter() => Termine?.Invoke(false);
}
