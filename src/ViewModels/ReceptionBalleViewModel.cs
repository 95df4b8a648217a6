/*
 * Builds a bale reception from header fields, ticked colour chips that become quantity rows, and a
 * grid of roll rows that are either generated from those quantities or edited one by one. It also
 * splits the purchase amount into a deposit and instalments. ChargerAsync must run first: it fills
 * the reference, supplier and chip lists and proposes the next arrival code for the reception
 * year. EnregistrerAsync checks everything in a fixed order and stops at the first error message.
 * It then nests the grid rows by trimmed range and colour into a Balle, hands it to the reception
 * service, and reports through Fermer.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels.Reception;

namespace Obdatix.App.ViewModels;

/// <summary>Réception d'une balle : rouleaux saisis en grille, acompte, reste en échéances.</summary>
public partial class ReceptionBalleViewModel(IStockService stock, IFournisseurService fournisseurs,
    ICouleurConnueService couleurs, IReceptionService reception, IDialogService dialogues) : ObservableObject
{
    /// <summary>
    /// The argument is true after a successful save and false from Annuler.
    /// </summary>
    public event Action<bool>? Fermer;

    public ObservableCollection<CouleurChipVM> Chips { get; } = new();
    public ObservableCollection<CouleurQuantiteVM> Quantites { get; } = new();
    public ObservableCollection<LigneGrilleVM> Lignes { get; } = new();
    public ObservableCollection<EcheanceLigneVM> Echeances { get; } = new();

    [ObservableProperty] private List<ItemSelection> _references = [];
    [ObservableProperty] private List<Fournisseur> _fournisseurs = [];
    [ObservableProperty] private ItemSelection? _reference;
    [ObservableProperty] private Fournisseur? _fournisseur;
    [ObservableProperty] private string _codeBalle = string.Empty;
    [ObservableProperty] private DateTime _dateReception = DateTime.Today;
    [ObservableProperty] private string? _note;
    [ObservableProperty] private string _gamme = string.Empty;
    /// <summary>
    /// Both amounts also notify Reste, so a bound remaining balance updates when either one
    /// changes.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Reste))] private decimal _montantTotal;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Reste))] private decimal _acompte;
    [ObservableProperty] private string? _messageErreur;

    /// <summary>
    /// Amount left to spread over instalments, for example 1000 total minus 300 deposit gives 700;
    /// it can be negative, which EnregistrerAsync rejects.
    /// </summary>
    public decimal Reste => MontantTotal - Acompte;

    public async Task ChargerAsync()
    {
        References = await stock.GetReferencesSelectionAsync();
        Fournisseurs = await fournisseurs.GetFournisseursAsync();
        foreach (var nom in await couleurs.GetNomsAsync()) Chips.Add(new CouleurChipVM { Nom = nom });
        // The code comes from the year of DateReception at load time; changing the date later does
        // not recompute it.
        CodeBalle = await reception.ProchainCodeArrivageAsync(DateReception.Year);
    }

    /// <summary>Une couleur cochée ajoute sa ligne de quantités, décochée la retire.</summary>
    [RelayCommand]
    private void BasculerChip(CouleurChipVM chip)
    {
        // Reads the chip state after the toggle: unchecked removes that colour's quantity row,
        // checked adds one only when none exists, so repeated toggles never duplicate rows.
        if (!chip.EstCochee) Quantites.Remove(Quantites.FirstOrDefault(q => q.Couleur == chip.Nom)!);
        else if (Quantites.All(q => q.Couleur != chip.Nom)) Quantites.Add(new CouleurQuantiteVM { Couleur = chip.Nom });
    }

    /// <summary>Ajoute à la grille, pour la gamme saisie, le nombre de rouleaux de chaque couleur.</summary>
    [RelayCommand]
    private void RemplirGrille()
    {
        // Each quantity row appends Nombre identical rows with the current Gamme, so 3 red at 50 m
        // adds three red rows of 50. A missing length becomes 0, which saving rejects as an
        // incomplete row.
        foreach (var q in Quantites.Where(q => !string.IsNullOrWhiteSpace(q.Couleur)))
            for (var i = 0; i < q.Nombre; i++)
                Lignes.Add(new LigneGrilleVM { Gamme = Gamme, Couleur = q.Couleur!, LongueurInitiale = q.Longueur ?? 0 });
    }

    /// <summary>Insère après la ligne sa copie (avec ou sans code), ou sans ligne une ligne vide en fin.</summary>
    public LigneGrilleVM InsererApres(LigneGrilleVM? ligne, bool inclureCode)
    {
        var nouvelle = ligne?.Copier(inclureCode) ?? new LigneGrilleVM();
        // With a given row the new one goes right after it; with none it goes at the end.
        Lignes.Insert(ligne is null ? Lignes.Count : Lignes.IndexOf(ligne) + 1, nouvelle);
        return nouvelle;
    }

    [RelayCommand]
    private void AjouterLigne() => InsererApres(null, false);

    /// <summary>Nouvelle échéance du montant encore à répartir.</summary>
    [RelayCommand]
    private void AjouterEcheance()
        => Echeances.Add(new EcheanceLigneVM { MontantPrevu = Math.Max(0, Reste - Echeances.Sum(e => e.MontantPrevu)) });

    [RelayCommand]
    private void Annuler() => Fermer?.Invoke(false);

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        // The first failing check sets the message, in this order: header present, at least one
        // row, every row complete with a positive length, roll codes unique after trimming (so
        // "A1" and " A1 " collide), deposit and balance non-negative, and instalments each
        // positive and summing exactly to Reste.
        MessageErreur = Reference is null || Fournisseur is null || string.IsNullOrWhiteSpace(CodeBalle) ? Lang.Get("Reception_EnteteRequise")
            : Lignes.Count == 0 ? Lang.Get("Commun_AucunRouleau")
            : Lignes.Any(l => l.Gamme.Trim() == "" || l.Couleur.Trim() == "" || l.CodeRouleau.Trim() == "" || l.LongueurInitiale <= 0)
                ? Lang.Get("Reception_LigneIncomplete")
            : Lignes.GroupBy(l => l.CodeRouleau.Trim()).FirstOrDefault(g => g.Count() > 1) is { } doublon
                ? string.Format(Lang.Get("Reception_CodeEnDouble"), doublon.Key)
            : Acompte < 0 || Reste < 0 ? Lang.Get("Reception_AcompteInvalide")
            : Echeances.Sum(e => e.MontantPrevu) != Reste || Echeances.Any(e => e.MontantPrevu <= 0)
                ? string.Format(CultureInfo.GetCultureInfo("fr-FR"), Lang.Get("Reception_EcheancesIncorrectes"), Reste, Lang.Devise)
            : null;
        if (MessageErreur is not null) return;
        // Rows are grouped by trimmed range, then by trimmed colour, and every roll takes the
        // reception date as its entry date.
        var balle = new Balle
        {
            CodeBalle = CodeBalle.Trim(), ReferenceId = Reference!.Id, FournisseurId = Fournisseur!.Id, DateReception = DateReception,
            Note = string.IsNullOrWhiteSpace(Note) ? null : Note.Trim(), MontantTotalAchat = MontantTotal, Acompte = Acompte,
            Echeances = Echeances.Select(e => new EcheancePaiement { DateEcheance = e.DateEcheance, MontantPrevu = e.MontantPrevu }).ToList(),
            Gammes = Lignes.GroupBy(l => l.Gamme.Trim()).Select(g => new Gamme
            {
                Nom = g.Key,
                Couleurs = g.GroupBy(l => l.Couleur.Trim()).Select(c => new Couleur
                {
                    Nom = c.Key,
                    Rouleaux = c.Select(l => new Rouleau { CodeRouleau = l.CodeRouleau.Trim(), LongueurInitiale = l.LongueurInitiale,
                        Emplacement = l.Emplacement, DateEntree = DateReception }).ToList(),
                }).ToList(),
            }).ToList(),
        };
        // The close happens only after the service returns; an exception keeps the window open and
        // shows its message.
        try
        {
            var enregistree = await reception.EnregistrerReceptionAsync(balle);
            Fermer?.Invoke(true);
            // The saved bale returned by the service, not the local one, goes to the dialog
            // service.
            dialogues.ProposerDocumentReception(enregistree);
        }
        catch (Exception ex) { MessageErreur = ex.Message; }
    }
}
