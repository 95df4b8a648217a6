using Obdatix.App.ViewModels;

namespace Obdatix.App.Services;

/// <summary>Arborescence du stock sur 5 niveaux et recherche plein texte.</summary>
public interface IStockService
{
    /// <summary>
    /// Top level of the five-level tree; each call below takes the id of a row from the level
    /// above.
    /// </summary>
    Task<List<LigneStock>> GetReferencesAsync();
    /// <summary>
    /// Bales under the given reference.
    /// </summary>
    Task<List<LigneStock>> GetBallesAsync(int referenceId);
    /// <summary>
    /// Ranges under the given bale.
    /// </summary>
    Task<List<LigneStock>> GetGammesAsync(int balleId);
    /// <summary>
    /// Colours under the given range.
    /// </summary>
    Task<List<LigneStock>> GetCouleursAsync(int gammeId);
    /// <summary>
    /// Rolls under the given colour, the deepest level.
    /// </summary>
    Task<List<LigneStock>> GetRouleauxAsync(int couleurId);

    /// <summary>
    /// Recherche plein texte dans le stock.
    /// </summary>
    Task<List<LigneStock>> RechercherAsync(string terme);

    /// <summary>Caractéristiques et photo d'un élément sélectionné.</summary>
    Task<FicheDetail> GetFicheAsync(TypeNoeud type, int id);

    /// <summary>Détail d'une référence.</summary>
    Task<FicheReferenceDetail> GetFicheReferenceDetailAsync(int id);

    /// <summary>
    /// The colour is identified by its reference id and name, not by a colour id.
    /// </summary>
    Task DefinirPhotoCouleurAsync(int referenceId, string couleurNom, string photoPath);

    /// <summary>
    /// Items for a reference picker.
    /// </summary>
    Task<List<ItemSelection>> GetReferencesSelectionAsync();

    /// <summary>Couleurs disponibles pour une référence.</summary>
    Task<List<ItemSelection>> GetCouleursParReferenceAsync(int referenceId);

    /// <summary>Rouleaux disponibles d'une couleur.</summary>
    Task<List<ItemSelection>> GetRouleauxDisponiblesAsync(int couleurId);

    /// <summary>
    /// Rouleaux disponibles d'une référence, toutes couleurs confondues.
    /// </summary>
    Task<List<RouleauDisponible>> GetRouleauxDisponiblesParReferenceAsync(int referenceId);

    /// <summary>
    /// Total stock value as a decimal.
    /// </summary>
    Task<decimal> GetValeurStockTotaleAsync();
}
