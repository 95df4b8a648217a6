using System.Diagnostics;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.Cloud.Contracts;
using Obdatix.Licensing;

namespace Obdatix.App.ViewModels;

/// <summary>
/// ViewModel du carrousel « Choisir votre abonnement » : navigation entre
/// les 3 formules, puis modale de paiement (CIB / Edahabia ou WhatsApp).
/// </summary>
public partial class AbonnementsViewModel : ObservableObject
{
    /// <summary>
    /// Lien WhatsApp commercial.
    /// </summary>
    private const string Whatsapp = "https://wa.me/000000000000";

    private readonly IPaiementCloudClient _paiement;
    private readonly DispatcherTimer _sondage;

    [ObservableProperty] private bool _modalOuvert;
    [ObservableProperty] private bool _etapePaiement;
    [ObservableProperty] private bool _etapeAttentePaiement;
    [ObservableProperty] private bool _etapeConfirme;
    [ObservableProperty] private bool _estVie;
    [ObservableProperty] private string _planNom = "";
    [ObservableProperty] private string _planPrix = "";
    [ObservableProperty] private string _planUnite = "";
    [ObservableProperty] private string _recapConfirme = "";
    [ObservableProperty] private string _messageErreur = "";
    [ObservableProperty] private bool _nePlusAfficher;

    /// <summary>
    /// Demandé à la fermeture de la vue (la coquille ferme sa fenêtre).
    /// </summary>
    public event Action? DemandeFermeture;

    private string _cle = "";

    /// <summary>
    /// Initialise le ViewModel avec le client cloud de paiement.
    /// </summary>
    public AbonnementsViewModel(IPaiementCloudClient paiement)
    {
        _paiement = paiement;
        // The timer runs on the UI thread, so each tick and its continuation can update bound
        // properties directly; a slow check can overlap the next tick 20 seconds later.
        _sondage = new DispatcherTimer { Interval = TimeSpan.FromSeconds(20) };
        _sondage.Tick += async (_, _) => await SonderLicenceAsync();
    }

    [RelayCommand] private void ChoisirMensuel() => Ouvrir("mensuel");
    [RelayCommand] private void ChoisirAnnuel() => Ouvrir("annuel");
    [RelayCommand] private void ChoisirVie() => Ouvrir("vie");

    /// <summary>Ouvre la modale de paiement pour la formule choisie.</summary>
    private void Ouvrir(string cle)
    {
        // The key is kept for the payment and WhatsApp commands; any key other than "mensuel" or
        // "annuel" falls through to the lifetime texts.
        _cle = cle;
        EstVie = cle == "vie";
        (PlanNom, PlanPrix, PlanUnite) = cle switch
        {
            "mensuel" => (Lang.Get("Abo_Mensuel_Nom"), Lang.Get("Abo_Mensuel_Prix"),
                Lang.Get("Abo_Mensuel_Unite")),
            "annuel" => (Lang.Get("Abo_Annuel_Nom"), Lang.Get("Abo_Annuel_Prix"),
                Lang.Get("Abo_Annuel_Unite")),
            _ => (Lang.Get("Abo_Vie_Titre"), Lang.Get("Abo_Vie_Prix"),
                Lang.Get("Abo_Vie_Unite")),
        };
        // Every step flag is reset so a reopened modal always starts on the payment step, whatever
        // state a previous attempt left.
        MessageErreur = "";
        EtapeConfirme = false;
        EtapeAttentePaiement = false;
        EtapePaiement = true;
        ModalOuvert = true;
    }

    [RelayCommand]
    private Task PayerCib() => LancerPaiement("cib");

    [RelayCommand]
    private Task PayerEdahabia() => LancerPaiement("edahabia");

    /// <summary>
    /// Crée la session de paiement, ouvre la page sécurisée puis démarre
    /// le sondage de la licence.
    /// </summary>
    private async Task LancerPaiement(string methode)
    {
        MessageErreur = "";
        var session = await _paiement.CreerCheckoutAsync(_cle, methode);
        // On a null session or empty URL the view stays on the payment step with an error, and
        // polling is never started.
        if (session == null || string.IsNullOrEmpty(session.CheckoutUrl))
        {
            MessageErreur = Lang.Get("Abo_Paiement_ErreurReseau");
            return;
        }
        OuvrirUrl(session.CheckoutUrl);
        EtapePaiement = false;
        EtapeAttentePaiement = true;
        // Polling starts only after the browser has been asked to open, even when that launch
        // fails silently.
        _sondage.Start();
    }

    /// <summary>
    /// Sondage : récupère puis applique la licence si le paiement est
    /// confirmé côté cloud.
    /// </summary>
    private async Task SonderLicenceAsync()
    {
        // Polling only acts on success; a false result leaves the timer running until the next
        // tick, a closed modal or saved preference.
        if (await _paiement.RecupererEtActiverLicenceAsync())
        {
            Activee();
        }
    }

    /// <summary>
    /// Licence activée : passe à l'écran de confirmation puis marque le
    /// remerciement comme déjà affiché (ne plus le re-proposer).
    /// </summary>
    private void Activee()
    {
        // Stopping first keeps a later tick from activating again and rewriting the confirmation
        // and settings.
        _sondage.Stop();
        RecapConfirme = $"{PlanNom} — {PlanPrix}";
        EtapeAttentePaiement = false;
        EtapePaiement = false;
        EtapeConfirme = true;
        UiSettingsStore.Courant.RemerciementAffiche = true;
        UiSettingsStore.Enregistrer();
    }

    [RelayCommand]
    private void AcheterWhatsapp()
    {
        // Before any plan is chosen, the key is empty and the message carries no plan name.
        var msg = string.IsNullOrEmpty(_cle)
            ? "" : $" ({PlanNom})";
        // The whole text is escaped so spaces, accents and parentheses survive as a URL query
        // value.
        var texte = Uri.EscapeDataString("Bonjour, je souhaite souscrire à une formule OBDATIX Textil" + msg + ".");
        OuvrirUrl($"{Whatsapp}?text={texte}");
    }

    [RelayCommand]
    private void FermerModal()
    {
        // Closing the modal stops polling, so a payment finished afterwards is not detected by
        // this screen.
        _sondage.Stop();
        ModalOuvert = false;
    }

    [RelayCommand]
    private void Fermer() => DemandeFermeture?.Invoke();

    /// <summary>
    /// Mémorise le choix « ne plus afficher » (appelé à la fermeture).
    /// </summary>
    public void EnregistrerPreference()
    {
        _sondage.Stop();
        UiSettingsStore.Courant.AbonnementsMasque = NePlusAfficher;
        UiSettingsStore.Enregistrer();
    }

    /// <summary>Ouvre une URL dans le navigateur.</summary>
    private static void OuvrirUrl(string url)
    {
        // Any failure to launch the browser is swallowed and the current step is left unchanged.
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
        }
    }
}
