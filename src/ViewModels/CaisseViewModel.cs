using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Caisse : solde, journal du jour choisi, entrée ou sortie manuelle.</summary>
public partial class CaisseViewModel(ICaisseService caisse, IPremiersPasService premiersPas) : ObservableObject
{
    public ObservableCollection<MouvementCaisse> Journal { get; } = [];

    [ObservableProperty] private decimal _solde;
    [ObservableProperty] private DateTime _jour = DateTime.Today;
    [ObservableProperty] private decimal _montant;
    [ObservableProperty] private string _libelle = string.Empty;
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        // Every load, including a change of day, marks the till as consulted.
        premiersPas.MarquerCaisseConsultee();
        Solde = await caisse.GetSoldeAsync();
        Journal.Clear();
        foreach (var m in await caisse.GetJournalAsync(Jour)) Journal.Add(m);
    }

    /// <summary>
    /// Changing the day reloads the balance as well as the journal.
    /// </summary>
    async partial void OnJourChanged(DateTime value) => await ChargerAsync();

    /// <summary>Le service refuse un montant nul ou négatif et un libellé vide : son message s'affiche.</summary>
    [RelayCommand]
    private async Task AjouterAsync(SensCaisse sens)
    {
        try { await caisse.AjouterManuelAsync(sens, Montant, Libelle); }
        catch (InvalidOperationException ex) { Message = ex.Message; return; }
        // The fields are cleared only after a successful entry.
        Montant = 0;
        Libelle = string.Empty;
        Message = Lang.Get("Commun_Enregistre");
        await ChargerAsync();
    }
}
