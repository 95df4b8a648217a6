/*
 * Drives an update banner. VerifierAsync asks the service for an update and, only when one exists,
 * stores it, builds the message and raises MajDisponible. TelechargerCommand then downloads and
 * verifies that stored update, streams progress into Progression, and passes the returned path to
 * the service to launch the installer and quit. EnTelechargement both blocks a second download and
 * disables the command. Ignorer only hides the banner.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>
/// ViewModel du bandeau de mise à jour : vérification, téléchargement, installation.
/// </summary>
public partial class MiseAJourViewModel : ObservableObject
{
    private readonly IMiseAJourService _service;
    /// <summary>
    /// Set only by VerifierAsync, so downloading does nothing until a check has found an update.
    /// </summary>
    private MajInfo? _maj;

    public MiseAJourViewModel(IMiseAJourService service)
    {
        _service = service;
        _messageMaj = "";
    }

    [ObservableProperty] private bool _majDisponible;

    [ObservableProperty] private string _messageMaj;

    /// <summary>
    /// Each change re-evaluates PeutTelecharger, so the download command is disabled while a
    /// download runs.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(TelechargerCommand))]
    private bool _enTelechargement;

    [ObservableProperty] private double _progression;

    [ObservableProperty] private string? _messageErreur;

    private bool PeutTelecharger() => !EnTelechargement;

    /// <summary>Interroge le serveur ; ne fait rien si aucune mise à jour n'est disponible (le bandeau reste masqué).</summary>
    public async Task VerifierAsync()
    {
        var maj = await _service.VerifierAsync();
        if (maj is null) return;

        _maj = maj;
        MessageMaj = $"OBDATIX {maj.Version} — {Resources.Lang.Get("Maj_Disponible")}";
        MajDisponible = true;
    }

    [RelayCommand(CanExecute = nameof(PeutTelecharger))]
    private async Task TelechargerAsync()
    {
        // The command can run before any update is known; it then exits without touching state.
        if (_maj is null || EnTelechargement) return;

        EnTelechargement = true;
        MessageErreur = null;
        Progression = 0;
        try
        {
            // Progress<T> posts reports to the context captured here, so Progression is updated on
            // the caller's thread.
            var avancement = new Progress<double>(p => Progression = p);
            var chemin = await _service.TelechargerEtVerifierAsync(_maj, avancement);
            // On success EnTelechargement stays true, keeping the command disabled while the
            // application quits.
            _service.LancerInstallateurEtQuitter(chemin);
        }
        catch
        {
            // Any failure while downloading, verifying or launching shows a message and re-enables
            // the command; Progression keeps its last value.
            MessageErreur = Resources.Lang.Get("Maj_Erreur");
            EnTelechargement = false;
        }
    }

    [RelayCommand]
    private void Ignorer() => MajDisponible = false;
}
