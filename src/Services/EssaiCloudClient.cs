using System.Net.Http;
using System.Net.Http.Json;
using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Services;

/// <summary>Demandes d'essai et signal de vie envoyés au cloud ; un serveur injoignable ou qui refuse n'est pas une erreur.</summary>
public class EssaiCloudClient(HttpClient http) : IEssaiCloudClient
{
    public Task<bool> EnvoyerAsync(EssaiRequest req) => PosterAsync("api/essais", req);

    public Task HeartbeatAsync() => PosterAsync("api/heartbeat", new HeartbeatRequest
    {
        InstallationId = UiSettingsStore.ObtenirInstallationId(),
        VersionApp = typeof(EssaiCloudClient).Assembly.GetName().Version?.ToString(),
    });

    /// <summary>Envoie les demandes en attente dans l'ordre et retire celles passées ; s'arrête au premier échec.</summary>
    public async Task FlushEnAttenteAsync(EssaiFileEnvoi file)
    {
        foreach (var demande in file.Lister())
        {
            if (!await EnvoyerAsync(demande)) return;
            file.Retirer(demande);
        }
    }

    private async Task<bool> PosterAsync<T>(string route, T corps)
    {
        try
        {
            using var reponse = await http.PostAsJsonAsync(route, corps);
            return reponse.IsSuccessStatusCode;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException) { return false; }
    }
}
