using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Enregistrement et consultation des ventes.</summary>
public interface IVenteService
{
    /// <summary>
    /// Enregistre la vente avec son mode de paiement et son acompte.
    /// </summary>
    Task<Vente> EnregistrerVenteAsync(Vente vente, ModePaiementVente mode, decimal acompte);

    /// <summary>Dernier prix facturé à ce client pour cette couleur.</summary>
    Task<decimal?> GetDernierPrixAsync(int clientId, int couleurId);

    /// <summary>Ventes filtrées pour la vue Ventes.</summary>
    Task<List<Vente>> GetVentesAsync(VenteFiltre filtre);

    /// <summary>
    /// Returns null when no sale has this id.
    /// </summary>
    Task<Vente?> GetVenteAsync(int venteId);

    /// <summary>
    /// Retourne une ligne vendue.
    /// <paramref name="quantite"/> : quantité retournée.
    /// </summary>
    Task RetournerLigneAsync(int ligneVenteId, double quantite, string? motif);
}
