/*
 * View model for a salary screen. It loads the current month's per-employee summaries into
 * Employes and totals what remains to be paid to active employees. Commands add an employee,
 * record a salary or advance payment and open a receipt for it, change a salary, or toggle an
 * employee's active flag. Each command clears the status message, calls ISalaireService, then
 * reloads through ChargerAsync. Any exception is shown in an error message box. Selecting an
 * employee pre-fills the payment amount and the salary editor.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Models;
using Obdatix.App.Services;
using Lang = Obdatix.App.Resources.Lang;

namespace Obdatix.App.ViewModels;

public partial class SalairesViewModel : ObservableObject
{
    private readonly ISalaireService _salaires;
    private readonly IDocumentService _documents;

    public ObservableCollection<SalaireEmployeResume> Employes { get; } = new();

    [ObservableProperty] private SalaireEmployeResume? _employeSelectionne;
    [ObservableProperty] private bool _aEmployes;
    [ObservableProperty] private string _moisCourantTexte = string.Empty;
    /// <summary>
    /// Shown until ChargerAsync first computes the real total.
    /// </summary>
    [ObservableProperty] private string _totalResteTexte = "0,00 " + Lang.Devise;
    [ObservableProperty] private string? _messageStatut;

    // Formulaire nouvel employé
    [ObservableProperty] private string _nouveauNom = string.Empty;
    [ObservableProperty] private decimal _nouveauSalaire;

    // Formulaire versement
    [ObservableProperty] private bool _estAvance;
    [ObservableProperty] private decimal _montantVersement;
    [ObservableProperty] private string? _noteVersement;

    // Modification salaire
    [ObservableProperty] private decimal _salaireEdition;

    public SalairesViewModel(ISalaireService salaires, IDocumentService documents)
    {
        _salaires = salaires;
        _documents = documents;
    }

    public async Task ChargerAsync()
    {
        var now = DateTime.Now;
        // The month label follows the current culture, while amounts use the fixed French culture.
        MoisCourantTexte = now.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

        // The list is cleared before the await, so it stays empty while the service call runs.
        Employes.Clear();
        var liste = await _salaires.GetResumeMoisAsync(now.Year, now.Month);
        foreach (var e in liste) Employes.Add(e);

        AEmployes = liste.Count > 0;
        // Only active employees count toward the total. N2 with fr-FR gives two decimals with a
        // comma separator, so 1234.5 becomes "1 234,50" followed by the currency.
        TotalResteTexte = liste.Where(r => r.Actif).Sum(r => r.RestePayer).ToString("N2", Fr) + " " + Lang.Devise;
    }

    [RelayCommand]
    private async Task AjouterEmployeAsync()
    {
        MessageStatut = null;
        try
        {
            // The form fields are reset only after success, so a failed add keeps the typed
            // values.
            await _salaires.AjouterEmployeAsync(NouveauNom, NouveauSalaire);
            NouveauNom = string.Empty;
            NouveauSalaire = 0;
            await ChargerAsync();
            MessageStatut = Lang.Get("Msg_EmployeAjoute");
        }
        catch (Exception ex) { MessageBox.Show(ex.Message, Lang.Get("Msg_Erreur"), MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    [RelayCommand]
    private async Task VerserAsync()
    {
        MessageStatut = null;
        if (EmployeSelectionne is null) { MessageStatut = Lang.Get("Msg_SelEmploye"); return; }
        try
        {
            var now = DateTime.Now;
            var type = EstAvance ? TypePaiementSalaire.Avance : TypePaiementSalaire.Salaire;
            // The selection and form values are copied here because the form is reset and Employes
            // is rebuilt before the receipt is generated.
            var emp = EmployeSelectionne;
            var montant = MontantVersement;
            var note = NoteVersement;
            await _salaires.EnregistrerVersementAsync(emp.EmployeId, type, montant, now.Year, now.Month, note);
            MontantVersement = 0;
            NoteVersement = null;
            await ChargerAsync();
            MessageStatut = Lang.Get("Msg_VersementEnregistre");

            // The receipt is produced after the payment is saved. If generation or opening fails,
            // the payment stays recorded and only the error box appears.
            var chemin = await _documents.GenererRecuSalaireAsync(emp.Nom, type, emp.SalaireMensuel,
                montant, emp.TotalPayeMois + montant, now.Year, now.Month, note);
            // UseShellExecute opens the generated file with its associated application.
            Process.Start(new ProcessStartInfo(chemin) { UseShellExecute = true });
        }
        catch (Exception ex) { MessageBox.Show(ex.Message, Lang.Get("Msg_Erreur"), MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    [RelayCommand]
    private async Task ModifierSalaireAsync()
    {
        MessageStatut = null;
        if (EmployeSelectionne is null) { MessageStatut = Lang.Get("Msg_SelEmploye"); return; }
        try
        {
            await _salaires.ModifierSalaireAsync(EmployeSelectionne.EmployeId, SalaireEdition);
            await ChargerAsync();
            MessageStatut = Lang.Get("Msg_SalaireModifie");
        }
        catch (Exception ex) { MessageBox.Show(ex.Message, Lang.Get("Msg_Erreur"), MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    [RelayCommand]
    private async Task BasculerActifAsync()
    {
        MessageStatut = null;
        if (EmployeSelectionne is null) { MessageStatut = Lang.Get("Msg_SelEmploye"); return; }
        try
        {
            // The new state is the inverse of the flag in the selected summary.
            await _salaires.DefinirActifAsync(EmployeSelectionne.EmployeId, !EmployeSelectionne.Actif);
            await ChargerAsync();
        }
        catch (Exception ex) { MessageBox.Show(ex.Message, Lang.Get("Msg_Erreur"), MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    [RelayCommand]
    private async Task RafraichirAsync() => await ChargerAsync();

    partial void OnEmployeSelectionneChanged(SalaireEmployeResume? value)
    {
        if (value is null) return;
        // The amount is pre-filled with what remains to be paid, for example 450 if 450 is still
        // owed. A null selection leaves both fields unchanged.
        MontantVersement = value.RestePayer;
        SalaireEdition = value.SalaireMensuel;
    }

    /// <summary>
    /// A fixed fr-FR culture keeps amount formatting independent of the machine's culture.
    /// </summary>
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");
}
