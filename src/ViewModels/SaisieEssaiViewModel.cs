/*
 * Collects company, phone and optional contact details for a trial, validates them and packs them
 * into an EssaiRequest. Edits to company or phone re-evaluate whether the start command is
 * enabled. On success Charge is filled and Termine(true) is raised, while a failed check only sets
 * MessageErreur.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Services;
using Obdatix.App.Resources;
using Obdatix.Cloud.Contracts;

namespace Obdatix.App.ViewModels;

/// <summary>
/// Saisie de la demande d'essai (téléphone requis, e-mail facultatif).
/// </summary>
public partial class SaisieEssaiViewModel : ObservableObject
{
    private static readonly Regex EmailRegex = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(DemarrerCommand))]
    private string _societe = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(DemarrerCommand))]
    private string _telephone = string.Empty;

    [ObservableProperty]
    private string _nom = string.Empty;

    [ObservableProperty]
    private string _email = string.Empty;

    [ObservableProperty]
    private string? _messageErreur;

    public string SousTitre => Lang.Get("Essai_Saisie_SousTitre");
    public string Intro => Lang.Get("Essai_Saisie_Intro");
    public string Encart => Lang.Get("Essai_Saisie_Encart");

    /// <summary>Renseigné uniquement lors d'une demande d'essai.</summary>
    public EssaiRequest? Charge { get; private set; }

    /// <summary>true = demande d'essai.</summary>
    public event Action<bool>? Termine;

    private bool CanDemarrer
        => !string.IsNullOrWhiteSpace(Societe) && !string.IsNullOrWhiteSpace(Telephone);

    [RelayCommand(CanExecute = nameof(CanDemarrer))]
    private void Demarrer()
    {
        MessageErreur = null;
        // Repeats the CanExecute rule so a direct call still reports which field is missing.
        if (string.IsNullOrWhiteSpace(Societe)) { MessageErreur = Lang.Get("Essai_Saisie_ErrSociete"); return; }
        if (string.IsNullOrWhiteSpace(Telephone))
        {
            MessageErreur = Lang.Get("Essai_Saisie_ErrTelephone");
            return;
        }
        // E-mail is only checked when filled, and is trimmed first so surrounding spaces are
        // accepted.
        if (!string.IsNullOrWhiteSpace(Email) && !EmailRegex.IsMatch(Email.Trim()))
        {
            MessageErreur = Lang.Get("Essai_Saisie_ErrEmail");
            return;
        }

        // Values are trimmed, and blank optional fields become null rather than empty strings.
        Charge = new EssaiRequest
        {
            Empreinte = EmpreinteOuVide(),
            Societe = Societe.Trim(),
            Telephone = Telephone.Trim(),
            Nom = string.IsNullOrWhiteSpace(Nom) ? null : Nom.Trim(),
            Email = string.IsNullOrWhiteSpace(Email) ? null : Email.Trim(),
            VersionApp = Assembly.GetExecutingAssembly().GetName().Version?.ToString(),
            Langue = LangManager.EstArabe ? "ar" : "fr",
        };
        Termine?.Invoke(true);
    }

    /// <summary>
    /// Any failure reading the machine fingerprint yields an empty string so the request is still
    /// built.
    /// </summary>
    private static string EmpreinteOuVide()
    {
        try { return MachineFingerprint.Canonique(); } catch { return string.Empty; }
    }
}
