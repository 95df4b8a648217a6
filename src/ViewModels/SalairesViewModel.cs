using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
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
    [ObservableProperty] private string _totalResteTexte = "0,00 " + Lang.Devise;
    [ObservableProperty] private string? _messageStatut;

    [ObservableProperty] private string _nouveauNom = string.Empty;
    [ObservableProperty] private decimal _nouveauSalaire;

    [ObservableProperty] private bool _estAvance;
    [ObservableProperty] private decimal _montantVersement;
    [ObservableProperty] private string? _noteVersement;

    [ObservableProperty] private decimal _salaireEdition;

    public SalairesViewModel(ISalaireService salaires, IDocumentService documents)
    {
        _salaires = salaires;
        _documents = documents;
    }

    public async Task ChargerAsync()
    {
        var now = DateTime.Now;
        MoisCourantTexte = now.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

        Employes.Clear();
        var liste = await _salaires.GetResumeMoisAsync(now.Year, now.Month);
        foreach (var e in liste) Employes.Add(e);

        AEmployes = liste.Count > 0;
        TotalResteTexte = liste.Where(r => r.Actif).Sum(r => r.RestePayer).ToString("N2", Dz) + " " + Lang.Devise;
    }

    [RelayCommand]
    private async Task AjouterEmployeAsync()
    {
        MessageStatut = null;
        try
        {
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
            var emp = EmployeSelectionne;
            var montant = MontantVersement;
            var note = NoteVersement;
            await _salaires.EnregistrerVersementAsync(emp.EmployeId, type, montant, now.Year, now.Month, note);
            MontantVersement = 0;
            NoteVersement = null;
            await ChargerAsync();
            MessageStatut = Lang.Get("Msg_VersementEnregistre");

            DocumentOuvert.Ouvrir(await _documents.GenererRecuSalaireAsync(emp.Nom, type, emp.SalaireMensuel,
                montant, emp.TotalPayeMois + montant, now.Year, now.Month, note));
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
        MontantVersement = value.RestePayer;
        SalaireEdition = value.SalaireMensuel;
    }

    private static readonly CultureInfo Dz = CultureInfo.GetCultureInfo("fr-FR");
}
