using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels.Reception;

namespace Obdatix.App.ViewModels;

/// <summary>Réception d'une balle : gammes, couleurs et rouleaux saisis en grille, acompte et échéances.</summary>
public partial class ReceptionBalleViewModel(IStockService stock, IFournisseurService fournisseurs,
    ICouleurConnueService couleurs, IReceptionService reception, IDialogService dialogues) : ObservableObject
{
    public event Action<bool>? Fermer;

    public List<ItemSelection> References { get; private set; } = [];
    public List<Fournisseur> Fournisseurs { get; private set; } = [];
    public ObservableCollection<CouleurChipVM> Chips { get; } = new();
    public ObservableCollection<CouleurQuantiteVM> Quantites { get; } = new();
    public ObservableCollection<LigneGrilleVM> Lignes { get; } = new();
    public ObservableCollection<EcheanceLigneVM> Echeances { get; } = new();

    [ObservableProperty] private ItemSelection? _reference;
    [ObservableProperty] private Fournisseur? _fournisseur;
    [ObservableProperty] private string _codeBalle = string.Empty;
    [ObservableProperty] private DateTime _dateReception = DateTime.Today;
    [ObservableProperty] private string? _note;
    [ObservableProperty] private string _gamme = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Reste))] private decimal _montantTotal;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Reste))] private decimal _acompte;
    [ObservableProperty] private string? _messageErreur;
    [ObservableProperty] private bool _occupe;

    /// <summary>Ce qui reste à payer après l'acompte, à répartir en échéances.</summary>
    public decimal Reste => MontantTotal - Acompte;

    public async Task ChargerAsync()
    {
        References = await stock.GetReferencesSelectionAsync();
        Fournisseurs = await fournisseurs.GetFournisseursAsync();
        OnPropertyChanged(nameof(References));
        OnPropertyChanged(nameof(Fournisseurs));
        Chips.Clear();
        foreach (var nom in await couleurs.GetNomsAsync()) Chips.Add(new CouleurChipVM { Nom = nom });
        CodeBalle = await reception.ProchainCodeArrivageAsync(DateReception.Year);
    }

    /// <summary>Une couleur cochée ajoute sa ligne de quantités, décochée la retire.</summary>
    [RelayCommand]
    private void BasculerChip(CouleurChipVM chip)
    {
        var ligne = Quantites.FirstOrDefault(q => q.Couleur == chip.Nom);
        if (chip.EstCochee && ligne is null) Quantites.Add(new CouleurQuantiteVM { Couleur = chip.Nom });
        else if (!chip.EstCochee && ligne is not null) Quantites.Remove(ligne);
    }

    [RelayCommand]
    private void AjouterQuantite() => Quantites.Add(new CouleurQuantiteVM());

    [RelayCommand]
    private void RetirerQuantite(CouleurQuantiteVM q) => Quantites.Remove(q);

    /// <summary>Ajoute à la grille, pour la gamme saisie, autant de rouleaux que chaque couleur en demande.</summary>
    [RelayCommand]
    private void RemplirGrille()
    {
        foreach (var q in Quantites.Where(q => !string.IsNullOrWhiteSpace(q.Couleur)))
            for (var i = 0; i < q.Nombre; i++)
                Lignes.Add(new LigneGrilleVM { Gamme = Gamme, Couleur = q.Couleur!, LongueurInitiale = q.Longueur ?? 0 });
    }

    /// <summary>Insère après la ligne une copie (avec ou sans son code), ou une ligne vide en fin sans ligne.</summary>
    public LigneGrilleVM InsererApres(LigneGrilleVM? ligne, bool inclureCode)
    {
        var nouvelle = ligne?.Copier(inclureCode) ?? new LigneGrilleVM();
        Lignes.Insert(ligne is null ? Lignes.Count : Lignes.IndexOf(ligne) + 1, nouvelle);
        return nouvelle;
    }

    [RelayCommand]
    private void AjouterLigne() => InsererApres(null, false);

    [RelayCommand]
    private void RetirerLigne(LigneGrilleVM? ligne)
    {
        if (ligne is not null) Lignes.Remove(ligne);
    }

    /// <summary>Nouvelle échéance du montant encore à répartir.</summary>
    [RelayCommand]
    private void AjouterEcheance()
        => Echeances.Add(new EcheanceLigneVM { MontantPrevu = Math.Max(0, Reste - Echeances.Sum(e => e.MontantPrevu)) });

    [RelayCommand]
    private void RetirerEcheance(EcheanceLigneVM e) => Echeances.Remove(e);

    [RelayCommand]
    private void Annuler() => Fermer?.Invoke(false);

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        MessageErreur = Valider();
        if (MessageErreur is not null) return;
        var balle = new Balle
        {
            CodeBalle = CodeBalle.Trim(), ReferenceId = Reference!.Id, FournisseurId = Fournisseur!.Id,
            DateReception = DateReception, Note = string.IsNullOrWhiteSpace(Note) ? null : Note.Trim(),
            MontantTotalAchat = MontantTotal, Acompte = Acompte,
            Echeances = Echeances.Select(e => new EcheancePaiement { DateEcheance = e.DateEcheance, MontantPrevu = e.MontantPrevu }).ToList(),
            Gammes = Lignes.GroupBy(l => l.Gamme.Trim()).Select(g => new Gamme
            {
                Nom = g.Key,
                Couleurs = g.GroupBy(l => l.Couleur.Trim()).Select(c => new Couleur
                {
                    Nom = c.Key,
                    Rouleaux = c.Select(l => new Rouleau
                    {
                        CodeRouleau = l.CodeRouleau.Trim(), LongueurInitiale = l.LongueurInitiale,
                        Emplacement = l.Emplacement, DateEntree = DateReception,
                    }).ToList(),
                }).ToList(),
            }).ToList(),
        };
        Occupe = true;
        try
        {
            var enregistree = await reception.EnregistrerReceptionAsync(balle);
            Fermer?.Invoke(true);
            dialogues.ProposerDocumentReception(enregistree);
        }
        catch (Exception ex)
        {
            MessageErreur = ex.Message;
        }
        finally
        {
            Occupe = false;
        }
    }

    /// <summary>Le premier défaut de la saisie, ou null quand elle peut être enregistrée.</summary>
    private string? Valider()
    {
        if (Reference is null || Fournisseur is null || string.IsNullOrWhiteSpace(CodeBalle))
            return Lang.Get("Reception_EnteteRequise");
        if (Lignes.Count == 0) return Lang.Get("Reception_AucunRouleau");
        if (Lignes.Any(l => string.IsNullOrWhiteSpace(l.Gamme) || string.IsNullOrWhiteSpace(l.Couleur)
                            || string.IsNullOrWhiteSpace(l.CodeRouleau) || l.LongueurInitiale <= 0))
            return Lang.Get("Reception_LigneIncomplete");
        var double_ = Lignes.GroupBy(l => l.CodeRouleau.Trim()).FirstOrDefault(g => g.Count() > 1);
        if (double_ is not null) return string.Format(Lang.Get("Reception_CodeEnDouble"), double_.Key);
        if (Acompte < 0 || Reste < 0) return Lang.Get("Reception_AcompteInvalide");
        if (Echeances.Sum(e => e.MontantPrevu) != Reste || Echeances.Any(e => e.MontantPrevu <= 0))
            return string.Format(Lang.Get("Reception_EcheancesIncorrectes"), Reste.ToString("N2", Fr), Lang.Devise);
        return null;
    }

    private static readonly System.Globalization.CultureInfo Fr = System.Globalization.CultureInfo.GetCultureInfo("fr-FR");
}
