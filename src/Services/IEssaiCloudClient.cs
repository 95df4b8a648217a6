using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Services;

/// <summary>Échanges avec le service en ligne pour la période d'essai.</summary>
public interface IEssaiCloudClient
{
    /// <summary>
    /// The bool reports whether the send succeeded.
    /// </summary>
    Task<bool> EnvoyerAsync(EssaiRequest req);
    Task HeartbeatAsync();
    /// <summary>
    /// Sends the requests that are still waiting in the given queue.
    /// </summary>
    Task FlushEnAttenteAsync(EssaiFileEnvoi file);
}
