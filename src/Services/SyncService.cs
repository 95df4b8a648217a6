namespace Obdatix.App.Services;

/// <summary>Signal de vie et demandes d'essai en attente envoyés au cloud, maintenant puis à intervalle fixe.</summary>
public class SyncService(IEssaiCloudClient cloud, EssaiFileEnvoi file) : ISyncService
{
    public static readonly TimeSpan Intervalle = TimeSpan.FromMinutes(15);

    public async Task SynchroniserAsync()
    {
        await cloud.HeartbeatAsync();
        await cloud.FlushEnAttenteAsync(file);
    }

    public void DemarrerCycle() => _ = Task.Run(async () =>
    {
        using var minuterie = new PeriodicTimer(Intervalle);
        do
        {
            // Un fichier de file illisible ne doit pas arrêter le cycle : on réessaie au tour suivant.
            try { await SynchroniserAsync(); } catch (Exception) { }
        } while (await minuterie.WaitForNextTickAsync());
    });
}
