/*
 * Creates a payment checkout for this machine's fingerprint and later fetches the licence issued
 * for that fingerprint, activating it locally. Expected network, parsing and fingerprint failures
 * become null or false instead of exceptions.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Services;

/// <summary>Paiement dans le cloud pour l'empreinte de cette machine, puis récupération et activation de la licence.</summary>
public class PaiementCloudClient(HttpClient http, ILicenseService licence) : IPaiementCloudClient
{
    /// <summary>null en cas d'échec (réseau, refus, empreinte illisible).</summary>
    public async Task<CheckoutResponse> CreerCheckoutAsync(string formule, string methode)
    {
        try
        {
            var demande = new CheckoutRequest { Empreinte = licence.EmpreinteCanonique(), Formule = formule, Methode = methode };
            using var reponse = await http.PostAsJsonAsync("api/paiements/checkout", demande);
            return reponse.IsSuccessStatusCode ? (await reponse.Content.ReadFromJsonAsync<CheckoutResponse>())! : null!;
        }
        catch (Exception e) when (Echec(e)) { return null!; }
    }

    public async Task<bool> RecupererEtActiverLicenceAsync()
    {
        try
        {
            // The fingerprint is escaped because it becomes a path segment of the route.
            using var reponse = await http.GetAsync("api/licences/" + Uri.EscapeDataString(licence.EmpreinteCanonique()));
            if (!reponse.IsSuccessStatusCode) return false;
            var recue = await reponse.Content.ReadFromJsonAsync<LicenceResponse>();
            // A key from the server is still checked and saved by Activer, so a key refused
            // locally gives false and is not stored.
            return recue is not null && licence.Activer(recue.Cle).CleValide;
        }
        catch (Exception e) when (Echec(e)) { return false; }
    }

    /// <summary>
    /// InvalidOperationException is included because it is what the fingerprint read can throw, as
    /// LicenseService.Verifier also shows.
    /// </summary>
    private static bool Echec(Exception e) => e is HttpRequestException or TaskCanceledException or InvalidOperationException or System.Text.Json.JsonException;
}
