/*
 * Builds a sale in memory from lines picked in the lot dialog, totals it as HT, VAT and TTC, and
 * checks the credit rules. It then hands the sale to the service and opens the saved sale's
 * document. Lines survive a reload of clients and settings. After a successful save, the form
 * resets to a walk-in client, the first sale type and cash.
 */
using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Saisie d'une vente : lignes tirées des rouleaux, client, TVA, comptant ou crédit.</summary>
public partial class NouvelleVenteViewModel(IVenteService ventes, IClientService clients,
    IParametresService parametres, IDialogService dialogues) : ObservableObject
{
    public OptionTypeVente[] TypesVente { get; } =
        [new(TypeVente.Detail, Lang.Get("Historique_TypeDetail")), new(TypeVente.Gros, Lang.Get("Historique_TypeGros"))];
    public OptionModePaiement[] ModesPaiement { get; } =
        [new(ModePaiementVente.Comptant, Lang.Get("Vente_Comptant")), new(ModePaiementVente.Credit, Lang.Get("Vente_Credit"))];

    public ObservableCollection<LigneVenteVM> Lignes { get; } = new();

    [ObservableProperty] private List<Client> _clients = [];
    [ObservableProperty] private OptionTypeVente? _typeChoisi;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstCredit))] private OptionModePaiement? _modeChoisi;
    [ObservableProperty] private Client? _client;
    [ObservableProperty] private LigneVenteVM? _ligneSelectionnee;
    [ObservableProperty] private decimal? _dernierPrix;
    /// <summary>
    /// Changing the rate re-notifies VAT and TTC. Changes to the lines go through TotauxChanges,
    /// because the computed totals are not observed on their own.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(MontantTva), nameof(MontantTTC))] private decimal _tauxTva;
    [ObservableProperty] private decimal _acompte;
    [ObservableProperty] private DateTime? _echeance;
    [ObservableProperty] private string? _messageErreur;

    public bool EstCredit => ModeChoisi?.Mode == ModePaiementVente.Credit;
    /// <summary>Comme le service : chaque ligne arrondie au centime, la TVA sur le total HT.</summary>
    public decimal MontantHT => Lignes.Sum(l => Math.Round(l.MontantLigne, 2));
    /// <summary>
    /// For example, with HT 20.00 and a rate of 19, VAT is Math.Round(3.8, 2) = 3.80 and TTC is
    /// 23.80.
    /// </summary>
    public decimal MontantTva => Math.Round(MontantHT * TauxTva / 100, 2);
    public decimal MontantTTC => MontantHT + MontantTva;

    /// <summary>Lit les clients et le taux de TVA ; la vente en cours est gardée.</summary>
    public async Task ChargerAsync()
    {
        var choisi = Client?.Id;
        Clients = await clients.GetClientsAsync();
        // The same client is found again by Id in the fresh list. If it is no longer there, Client
        // becomes null, which means a walk-in sale.
        Client = Clients.FirstOrDefault(c => c.Id == choisi);
        // The default rate is applied only while the sale is empty, so a reload during entry keeps
        // the rate already set for the current lines.
        if (Lignes.Count == 0) TauxTva = (await parametres.GetAsync()).TauxTvaParDefaut;
        TypeChoisi ??= TypesVente[0];
        ModeChoisi ??= ModesPaiement[0];
    }

    /// <summary>
    /// The last price is requested again, without waiting, whenever the client or selected line
    /// changes. It is null unless there is a client and the line has a CouleurId.
    /// </summary>
    partial void OnClientChanged(Client? value) => _ = LireDernierPrixAsync();
    partial void OnLigneSelectionneeChanged(LigneVenteVM? value) => _ = LireDernierPrixAsync();

    private async Task LireDernierPrixAsync() => DernierPrix = Client is not null && LigneSelectionnee?.CouleurId is int couleurId
        ? await ventes.GetDernierPrixAsync(Client.Id, couleurId) : null;

    [RelayCommand]
    private void ClientDePassage() => Client = null;

    [RelayCommand]
    private async Task AjouterLignesAsync()
    {
        // Rolls already on the sale are passed to the dialog as exclusions, along with the last
        // line's reference.
        var exclus = Lignes.Where(l => l.RouleauId is not null).Select(l => l.RouleauId!.Value).ToList();
        foreach (var l in await dialogues.OuvrirVenteLotAsync(exclus, Lignes.LastOrDefault()?.ReferenceId)) Lignes.Add(l);
        TotauxChanges();
    }

    [RelayCommand]
    private void RetirerLigne(LigneVenteVM? ligne)
    {
        Lignes.Remove(ligne!);
        TotauxChanges();
    }

    private void TotauxChanges()
    {
        OnPropertyChanged(nameof(MontantHT));
        OnPropertyChanged(nameof(MontantTva));
        OnPropertyChanged(nameof(MontantTTC));
    }

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        // The checks run in order and the first failure wins: no lines, then credit without a
        // client, then a credit deposit above TTC. A deposit exactly equal to TTC passes.
        MessageErreur = Lignes.Count == 0 ? Lang.Get("Commun_AucunRouleau")
            : EstCredit && Client is null ? Lang.Get("Vente_ClientRequis")
            : EstCredit && Acompte > MontantTTC ? Lang.Get("Vente_AcompteTropEleve")
            : null;
        if (MessageErreur is not null) return;
        var vente = new Vente
        {
            Type = TypeChoisi!.Type, ClientId = Client?.Id, TauxTva = TauxTva, Echeance = EstCredit ? Echeance : null,
            Lignes = Lignes.Select(l => new LigneVente { RouleauId = l.RouleauId, CouleurId = l.CouleurId, ReferenceId = l.ReferenceId,
                Designation = l.Designation, QuantiteMetres = l.QuantiteMetres, PrixMetre = l.PrixMetre }).ToList(),
        };
        try
        {
            // The deposit is sent only for a credit sale. A cash sale sends 0 whatever was typed.
            var enregistree = await ventes.EnregistrerVenteAsync(vente, ModeChoisi!.Mode, EstCredit ? Acompte : 0);
            // The selected client object is attached to the returned sale before its document is
            // shown.
            enregistree.Client = Client;
            Lignes.Clear();
            TotauxChanges();
            (Client, Acompte, Echeance, TypeChoisi, ModeChoisi) = (null, 0, null, TypesVente[0], ModesPaiement[0]);
            await dialogues.AfficherDocumentAsync(enregistree);
        }
        catch (Exception ex) { MessageErreur = ex.Message; }
    }
}
