using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Services;

/// <summary>
/// Côté application : ouvrir le paiement cloud et récupérer la licence
/// produite une fois le paiement abouti.
/// </summary>
public interface IPaiementCloudClient
{
    /// <summary>Crée le paiement pour la formule et la méthode choisies.</summary>
    Task<CheckoutResponse> CreerCheckoutAsync(string formule, string methode);

    /// <summary>
    /// Si le paiement a abouti, récupère la licence et l'active ; <c>true</c> quand
    /// la licence est active.
    /// </summary>
    Task<bool> RecupererEtActiverLicenceAsync();
}
