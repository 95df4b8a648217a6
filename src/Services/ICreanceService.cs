/*
 * Declares receivables: list them, record a payment against a sale id, and build a client's
 * statement.
 */
namespace Obdatix.App.Services;

/// <summary>Créances clients sur les ventes.</summary>
public interface ICreanceService
{
    Task<List<CreanceVente>> GetCreancesAsync();
    Task EnregistrerPaiementAsync(int venteId, decimal montant, string note);
    Task<ReleveClient> GetReleveAsync(int clientId);
}
