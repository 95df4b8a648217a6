namespace Obdatix.App.Services;

/// <summary>Dettes fournisseurs sur les balles.</summary>
public interface IDetteService
{
    Task<List<DetteBalle>> GetDettesAsync();
    /// <summary>
    /// Payment is recorded against a bale, not against the supplier.
    /// </summary>
    Task EnregistrerPaiementAsync(int balleId, decimal montant, string note);
}
