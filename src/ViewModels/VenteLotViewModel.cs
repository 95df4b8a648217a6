/*
 * Lets the user pick rolls of one reference, grouped by colour with subtotals, and turns them into
 * sale lines at a single price per metre. InitialiserAsync stores the rolls to hide, loads the
 * references and preselects one. Setting Reference starts loading its rolls, and InitialiserAsync
 * then awaits that load. Valider makes one line per selected roll for its whole remaining length
 * and raises Fermer with true.
 */
using System.Collections.ObjectModel;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels.Lot;

namespace Obdatix.App.ViewModels;

/// <summary>Choix des rouleaux d'une référence, regroupés par couleur, vendus à un prix au mètre.</summary>
public partial class VenteLotViewModel(IStockService stock) : ObservableObject
{
    /// <summary>
    /// Set before Reference, so the first load already filters these roll ids out.
    /// </summary>
    private IReadOnlyCollection<int> _exclus = [];
    /// <summary>
    /// Latest load started by a reference change, kept so InitialiserAsync can wait for it.
    /// </summary>
    private Task _chargement = Task.CompletedTask;

    public event Action<bool>? Fermer;

    public ObservableCollection<CouleurLotVM> Couleurs { get; } = new();
    /// <summary>Une ligne par rouleau choisi ; vide à l'annulation.</summary>
    public List<LigneVenteVM> LignesChoisies { get; private set; } = [];

    [ObservableProperty] private List<ItemSelection> _references = [];
    [ObservableProperty] private ItemSelection? _reference;
    [ObservableProperty] private decimal _prixMetre;
    [ObservableProperty] private string? _messageErreur;

    public async Task InitialiserAsync(IReadOnlyCollection<int> rouleauxExclus, int? referencePreselectionnee)
    {
        _exclus = rouleauxExclus;
        References = await stock.GetReferencesSelectionAsync();
        // On a fresh instance with no match, Reference stays null, no load starts, and the await
        // returns at once.
        Reference = References.FirstOrDefault(r => r.Id == referencePreselectionnee);
        await _chargement;
    }

    partial void OnReferenceChanged(ItemSelection? value) => _chargement = ChargerRouleauxAsync();

    private async Task ChargerRouleauxAsync()
    {
        // With no reference the list is empty, and the colours are cleared.
        var rouleaux = Reference is null ? [] : await stock.GetRouleauxDisponiblesParReferenceAsync(Reference.Id);
        Couleurs.Clear();
        foreach (var g in rouleaux.Where(r => !_exclus.Contains(r.RouleauId)).GroupBy(r => (r.CouleurId, r.CouleurNom)))
        {
            var couleur = new CouleurLotVM { CouleurId = g.Key.CouleurId, Libelle = g.Key.CouleurNom };
            foreach (var r in g)
            {
                var vm = new RouleauLotVM { RouleauId = r.RouleauId, CouleurId = r.CouleurId, CouleurNom = r.CouleurNom,
                    CodeRouleau = r.CodeRouleau, Longueur = r.Longueur, DateEntree = r.DateEntree };
                // Any change on a roll, such as its selection, recomputes its colour's subtotal.
                vm.PropertyChanged += (_, _) => couleur.RafraichirSousTotal();
                couleur.Rouleaux.Add(vm);
            }
            couleur.RafraichirSousTotal();
            Couleurs.Add(couleur);
        }
    }

    [RelayCommand]
    private void Valider()
    {
        var choisis = Couleurs.SelectMany(c => c.Rouleaux).Where(r => r.EstSelectionne).ToList();
        MessageErreur = choisis.Count == 0 ? Lang.Get("Commun_AucunRouleau") : PrixMetre <= 0 ? Lang.Get("Caisse_MontantInvalide") : null;
        if (MessageErreur is not null) return;
        // Each line sells the roll's full remaining length; the designation joins the reference
        // label and colour name, and the lot is the roll code.
        LignesChoisies = choisis.Select(r => new LigneVenteVM { RouleauId = r.RouleauId, CouleurId = r.CouleurId, ReferenceId = Reference!.Id,
            Designation = $"{Reference.Libelle} {r.CouleurNom}", QuantiteMetres = r.Longueur, PrixMetre = PrixMetre, Lot = r.CodeRouleau }).ToList();
        Fermer?.Invoke(true);
    }

    [RelayCommand]
    private void Annuler() => Fermer?.Invoke(false);
}
