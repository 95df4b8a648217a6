/*
 * Runs the activation window. It shows the machine fingerprint from the license service and takes
 * a key that is typed in or imported from a file. It asks the service to activate that key and
 * reports the outcome through Termine. ConfigurerEssaiExpire swaps in other texts so the same
 * window can serve an expired trial.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

public partial class ActivationViewModel : ObservableObject
{
    private readonly ILicenseService _licenseService;

    [ObservableProperty] private string _empreinte;
    [ObservableProperty] private string _cleSaisie = string.Empty;
    [ObservableProperty] private string? _messageErreur;
    [ObservableProperty] private string _titre = Obdatix.App.Resources.Lang.Get("Act_SousTitre");
    [ObservableProperty] private string _intro = Obdatix.App.Resources.Lang.Get("Act_Intro");
    [ObservableProperty] private string _contact = string.Empty;

    /// <summary>
    /// Raised with true after a successful activation and with false when the user quits.
    /// </summary>
    public event Action<bool>? Termine;

    public ActivationViewModel(ILicenseService licenseService)
    {
        _licenseService = licenseService;
        // If the hardware cannot be identified, the fingerprint stays empty and the error is set
        // before any binding exists.
        try { _empreinte = _licenseService.EmpreinteFormatee(); }
        catch (InvalidOperationException) { _empreinte = string.Empty; _messageErreur = "Impossible d'identifier le matériel de cette machine."; }
    }

    /// <summary>Passe la même fenêtre en mode "essai expiré" : charge le message d'essai.</summary>
    public void ConfigurerEssaiExpire()
    {
        Titre = Obdatix.App.Resources.Lang.Get("Essai_ExpireTitre");
        Intro = Obdatix.App.Resources.Lang.Get("Essai_ExpireIntro");
        Contact = Obdatix.App.Resources.Lang.Get("Essai_Contact");
    }

    [RelayCommand]
    private void CopierEmpreinte()
    {
        // Clipboard failures are ignored, so copying never throws.
        try { Clipboard.SetText(Empreinte); } catch { }
    }

    [RelayCommand]
    private void Importer()
    {
        var dialog = new OpenFileDialog { Filter = "Licence (*.lic;*.txt)|*.lic;*.txt|Tous (*.*)|*.*" };
        if (dialog.ShowDialog() == true)
            CleSaisie = File.ReadAllText(dialog.FileName).Trim();
    }

    [RelayCommand]
    private void Activer()
    {
        // Clears the previous error so that a retry shows only its own message.
        MessageErreur = null;
        if (string.IsNullOrWhiteSpace(CleSaisie)) { MessageErreur = Obdatix.App.Resources.Lang.Get("Msg_Act_SaisirCle"); return; }
        // A failure without a message falls back to a generic text.
        var (ok, message) = _licenseService.Activer(CleSaisie);
        if (ok) Termine?.Invoke(true);
        else MessageErreur = message ?? "Clé invalide.";
    }

    [RelayCommand]
    private void Quitter() => Termine?.Invoke(false);
}
