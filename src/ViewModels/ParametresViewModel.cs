/*
 * Edits the company settings and employee accounts through services, and the printer and language
 * options in the local UI settings. Loading reads the local options, then the installed printers,
 * the company settings and the employees. Methods that take a password are public rather than
 * commands, so the caller supplies it. Each action reports its outcome through Message. Exceptions
 * from test printing, export and restore are turned into that message.
 */
using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>
/// Paramètres : société, comptes employés, sauvegarde et remise à zéro (patron seulement) ;
/// imprimante de tickets et langue, enregistrées sur ce poste.
/// </summary>
public partial class ParametresViewModel(IParametresService parametres, IAuthService auth, IImpressionService impression,
    ISauvegardeService sauvegarde, IRemiseAZeroService remiseAZero, IDialogService dialogues) : ObservableObject
{
    public bool EstPatron => auth.EstPatron;
    public ObservableCollection<Utilisateur> Employes { get; } = [];
    /// <summary>
    /// These are the paper widths offered, in millimetres, matching LargeurPapierMm.
    /// </summary>
    public int[] LargeursPapier { get; } = [58, 80];

    [ObservableProperty] private ParametresSociete _societe = new();
    [ObservableProperty] private Utilisateur? _employeSelectionne;
    [ObservableProperty] private string _nouvelIdentifiant = string.Empty;
    [ObservableProperty] private IReadOnlyList<string> _imprimantes = [];
    [ObservableProperty] private string? _imprimante;
    [ObservableProperty] private int _largeurPapier;
    [ObservableProperty] private bool _couperPapier;
    [ObservableProperty] private bool _ouvrirTiroir;
    [ObservableProperty] private string _langue = "fr";
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        var r = UiSettingsStore.Courant;
        (Imprimante, LargeurPapier, CouperPapier, OuvrirTiroir, Langue)
            = (r.ImprimanteTicket, r.LargeurPapierMm, r.CouperPapier, r.OuvrirTiroir, r.Langue);
        Imprimantes = impression.ImprimantesInstallees();
        Societe = await parametres.GetAsync();
        await ChargerEmployesAsync();
    }

    private async Task ChargerEmployesAsync()
    {
        Employes.Clear();
        foreach (var u in await auth.ListerEmployesAsync()) Employes.Add(u);
    }

    [RelayCommand]
    private async Task EnregistrerSocieteAsync()
    {
        var s = Societe;
        // The email is checked first, and only when it is filled. If it is valid or blank,
        // Tiers.Erreur checks the name and phone, and a null result lets the save go ahead.
        Message = string.IsNullOrWhiteSpace(s.Email) || Validations.EstEmail(s.Email)
            ? Tiers.Erreur(s.Nom, s.Telephone) : Lang.Get("Essai_Saisie_ErrEmail");
        if (Message is not null) return;
        await parametres.EnregistrerAsync(s);
        Message = Lang.Get("Commun_Enregistre");
    }

    public async Task AjouterEmployeAsync(string motDePasse)
    {
        if (string.IsNullOrWhiteSpace(NouvelIdentifiant)) { Message = Lang.Get("Msg_SaisirIdMdp"); return; }
        // A password shorter than 4 characters, such as a 3-character one, stops here with a
        // message before the service is called.
        if (motDePasse.Length < 4) { Message = Lang.Get("Msg_NouveauMdpMin4"); return; }
        var (ok, erreur) = await auth.CreerEmployeAsync(NouvelIdentifiant.Trim(), motDePasse);
        Message = ok ? Lang.Get("Msg_EmployeAjoute") : erreur;
        // The list is reloaded only when creation succeeded. On failure, the service's error text
        // is shown instead.
        if (ok) await ChargerEmployesAsync();
    }

    public async Task ReinitialiserEmployeAsync(string motDePasse)
    {
        if (EmployeSelectionne is null) { Message = Lang.Get("Msg_SelEmploye"); return; }
        if (motDePasse.Length < 4) { Message = Lang.Get("Msg_NouveauMdpMin4"); return; }
        var (ok, erreur) = await auth.ReinitialiserMotDePasseEmployeAsync(EmployeSelectionne.Id, motDePasse);
        Message = ok ? Lang.Get("Commun_Enregistre") : erreur;
    }

    [RelayCommand]
    private async Task SupprimerEmployeAsync()
    {
        if (EmployeSelectionne is null) { Message = Lang.Get("Msg_SelEmploye"); return; }
        // No message is set here; the list is reloaded to show the result.
        await auth.SupprimerEmployeAsync(EmployeSelectionne.Id);
        await ChargerEmployesAsync();
    }

    [RelayCommand]
    private void EnregistrerPoste()
    {
        var r = UiSettingsStore.Courant;
        // The message is chosen before the values are copied, comparing the stored language with
        // the new one. A changed language gives the Param_LangueAuDemarrage notice instead of the
        // saved one.
        Message = Lang.Get(r.Langue == Langue ? "Commun_Enregistre" : "Param_LangueAuDemarrage");
        (r.ImprimanteTicket, r.LargeurPapierMm, r.CouperPapier, r.OuvrirTiroir, r.Langue)
            = (Imprimante, LargeurPapier, CouperPapier, OuvrirTiroir, Langue);
        UiSettingsStore.Enregistrer();
    }

    [RelayCommand]
    private async Task ImprimerTestAsync()
    {
        // The form's printer choices are stored first, so the stored settings match the screen
        // before the test is sent.
        EnregistrerPoste();
        try { await impression.ImprimerTestAsync(); Message = Lang.Get("Msg_ImpressionEnvoyee"); }
        catch (Exception ex) { Message = $"{Lang.Get("Msg_ImpressionErreur")} {ex.Message}"; }
    }

    public async Task ExporterAsync(string cheminZip)
    {
        try { Message = string.Format(Lang.Get("Param_SauvegardeFaite"), await sauvegarde.ExporterAsync(cheminZip)); }
        catch (Exception ex) { Message = ex.Message; }
    }

    public void Restaurer(string cheminZip)
    {
        // This only prepares the restore. The message tells the user it is applied at start-up.
        try { sauvegarde.PreparerRestauration(cheminZip); Message = Lang.Get("Param_RestaurationAuDemarrage"); }
        catch (Exception ex) { Message = ex.Message; }
    }

    [RelayCommand]
    private async Task ReinitialiserToutAsync()
    {
        // Nothing is reset unless the confirmation dialog returns true.
        if (!dialogues.OuvrirConfirmationReinitialisation()) return;
        await remiseAZero.ReinitialiserAsync();
        Message = Lang.Get("Param_ReinitFaite");
    }
}
