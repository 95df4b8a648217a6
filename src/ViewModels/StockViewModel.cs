/*
 * Drives the stock screen. It shows a tree of references whose bales, ranges, colours and rolls
 * are fetched only when a node is opened, and a search that rebuilds the roots. The detail panes
 * reload whenever the selection changes. ChargerAsync caches references by id for preview
 * textures, reads the total stock value, then runs the search. The dialog commands call it again
 * only when their dialog reports a change. Each NoeudStockVM keeps the screen, so selecting a node
 * sets Selection and opening it asks the screen for its children once.
 */
using System.Windows.Media;
using Microsoft.Win32;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Écran du stock : arbre à cinq niveaux, recherche, fiches, photo de couleur et dialogues.</summary>
public partial class StockViewModel(IStockService stock, IReferenceService references, IDialogService dialogues)
    : ObservableObject, IRafraichissable
{
    /// <summary>
    /// Filled by ChargerAsync before any node is built; Noeud reads it to make reference previews.
    /// </summary>
    private Dictionary<int, Models.Reference> _references = [];

    [ObservableProperty] private List<NoeudStockVM> _racines = [];
    [ObservableProperty] private string? _recherche;
    [ObservableProperty] private NoeudStockVM? _selection;
    [ObservableProperty] private FicheDetail? _fiche;
    [ObservableProperty] private ImageSource? _photo;
    [ObservableProperty] private FicheReferenceVue? _ficheReference;
    [ObservableProperty] private decimal _valeurTotale;
    [ObservableProperty] private string? _message;

    public Task RafraichirAsync() => ChargerAsync();

    public async Task ChargerAsync()
    {
        _references = (await references.GetReferencesAsync()).ToDictionary(r => r.Id);
        ValeurTotale = await stock.GetValeurStockTotaleAsync();
        await RechercherAsync();
    }

    [RelayCommand]
    private async Task RechercherAsync()
    {
        // An empty or whitespace search lists every reference; otherwise the search results become
        // the roots, and the old selection is dropped with the old nodes.
        var lignes = string.IsNullOrWhiteSpace(Recherche) ? await stock.GetReferencesAsync() : await stock.RechercherAsync(Recherche);
        Racines = lignes.Select(l => Noeud(l, null)).ToList();
        Selection = null;
    }

    /// <summary>
    /// A reference node uses its own id; deeper lines use their own ReferenceId or inherit the
    /// parent's, so every node can show its reference sheet. Only cached reference nodes get a
    /// preview.
    /// </summary>
    private NoeudStockVM Noeud(LigneStock l, NoeudStockVM? parent) => new(l, this)
    {
        ReferenceId = l.Type == TypeNoeud.Reference ? l.Id : l.ReferenceId ?? parent?.ReferenceId,
        Apercu = _references.TryGetValue(l.Id, out var r) && l.Type == TypeNoeud.Reference ? TextureTissu.Pour(TextureTissu.GrainePour(r)) : null,
    };

    /// <summary>
    /// The level follows the node type: reference gives bales, bale gives ranges, range gives
    /// colours, and any other type gives rolls.
    /// </summary>
    internal async Task<List<NoeudStockVM>> EnfantsAsync(NoeudStockVM n) => (n.Ligne.Type switch
    {
        TypeNoeud.Reference => await stock.GetBallesAsync(n.Ligne.Id),
        TypeNoeud.Balle => await stock.GetGammesAsync(n.Ligne.Id),
        TypeNoeud.Gamme => await stock.GetCouleursAsync(n.Ligne.Id),
        _ => await stock.GetRouleauxAsync(n.Ligne.Id),
    }).Select(l => Noeud(l, n)).ToList();

    /// <summary>
    /// A null selection clears the sheet, photo and reference detail; otherwise each one is read
    /// again for the node.
    /// </summary>
    async partial void OnSelectionChanged(NoeudStockVM? value)
    {
        Message = null;
        Fiche = value is null ? null : await stock.GetFicheAsync(value.Ligne.Type, value.Ligne.Id);
        Photo = Fiche?.PhotoPath is { } p ? TextureTissu.Pour("photo:" + p) : null;
        FicheReference = value?.ReferenceId is int id ? new FicheReferenceVue(await stock.GetFicheReferenceDetailAsync(id)) : null;
    }

    /// <summary>
    /// Dialogs return whether anything changed; the screen reloads only then.
    /// </summary>
    private async Task RechargerSi(bool change)
    {
        if (change) await ChargerAsync();
    }

    [RelayCommand]
    private Task NouvelleReferenceAsync() => RechargerSi(dialogues.OuvrirNouvelleReference());

    [RelayCommand]
    private async Task ModifierReferenceAsync()
        => await RechargerSi(Selection?.ReferenceId is int id && await dialogues.OuvrirModifierReferenceAsync(id));

    [RelayCommand]
    private async Task SupprimerReferenceAsync()
    {
        // Only reference nodes can be deleted; when the service returns false, a message replaces
        // the reload.
        if (Selection?.Ligne is not { Type: TypeNoeud.Reference } l) return;
        if (await references.SupprimerReferenceAsync(l.Id)) await ChargerAsync();
        else Message = Lang.Get("Stock_SuppressionRefusee");
    }

    [RelayCommand]
    private async Task ReceptionnerBalleAsync() => await RechargerSi(await dialogues.OuvrirReceptionBalleAsync());

    [RelayCommand]
    private async Task ModifierNoteAsync()
        => await RechargerSi(Selection?.Ligne is { Type: TypeNoeud.Balle } l && await dialogues.OuvrirNoteArrivageAsync(l.Id));

    [RelayCommand]
    private async Task ChoisirPhotoCouleurAsync()
    {
        // Needs a colour node with a known reference; the colour is identified by the node label.
        if (Selection is not { Ligne.Type: TypeNoeud.Couleur, ReferenceId: int refId } n) return;
        var dlg = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.webp", Title = Lang.Get("Ref_PhotoReelle") };
        if (dlg.ShowDialog() != true) return;
        await stock.DefinirPhotoCouleurAsync(refId, n.Ligne.Libelle, ReferenceEditViewModel.CopierPhoto(dlg.FileName));
        // Runs the selection handler again so the new photo appears.
        OnSelectionChanged(n);
    }
}

/// <summary>Nœud de l'arbre du stock : ses enfants sont lus à sa première ouverture.</summary>
public partial class NoeudStockVM : ObservableObject
{
    private readonly StockViewModel _ecran;
    /// <summary>
    /// Set before the fetch, so reopening while the first load is pending does not fetch twice.
    /// </summary>
    private bool _charge;

    public NoeudStockVM(LigneStock ligne, StockViewModel ecran)
    {
        (Ligne, _ecran) = (ligne, ecran);
        // Un nœud fictif fait paraître la flèche d'ouverture.
        if (ligne.ADesEnfants) Enfants = [new NoeudStockVM(new LigneStock(), ecran)];
    }

    public LigneStock Ligne { get; }
    public int? ReferenceId { get; init; }
    public ImageSource? Apercu { get; init; }
    [ObservableProperty] private List<NoeudStockVM> _enfants = [];
    [ObservableProperty] private bool _estOuvert;
    [ObservableProperty] private bool _estSelectionne;

    partial void OnEstSelectionneChanged(bool value)
    {
        // Deselecting leaves the screen selection unchanged.
        if (value) _ecran.Selection = this;
    }

    async partial void OnEstOuvertChanged(bool value)
    {
        // Closing does nothing; the first opening replaces the placeholder child with the real
        // ones.
        if (!value || _charge) return;
        _charge = true;
        Enfants = await _ecran.EnfantsAsync(this);
    }
}
