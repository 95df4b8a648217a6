/*
 * Confirms a reset by checking a re-entered password against the current user's stored hash.
 * Success raises Termine(true) and Annuler raises Termine(false), while a wrong password only sets
 * MessageErreur.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Services;
using Obdatix.App.Resources;

namespace Obdatix.App.ViewModels;

public partial class ReinitialisationViewModel : ObservableObject
{
    private readonly IAuthService _auth;

    [ObservableProperty]
    private string? _messageErreur;

    public event Action<bool>? Termine;

    public ReinitialisationViewModel(IAuthService auth)
    {
        _auth = auth;
    }

    public async Task ConfirmerAsync(string motDePasse)
    {
        MessageErreur = null;
        var hash = _auth.UtilisateurCourant?.MotDePasseHash;
        // This fails at once when there is no user, no hash or an empty input, and hashing runs on
        // the thread pool.
        var ok = hash is not null && !string.IsNullOrEmpty(motDePasse)
                 && await Task.Run(() => PasswordHasher.Verifier(motDePasse, hash));
        if (!ok)
        {
            MessageErreur = Lang.Get("Reinit_MdpIncorrect");
            return;
        }
        Termine?.Invoke(true);
    }

    [RelayCommand]
    private void Annuler() => Termine?.Invoke(false);
}
