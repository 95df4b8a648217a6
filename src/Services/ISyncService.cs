namespace Obdatix.App.Services;

/// <summary>Envoie les opérations de la file locale vers le serveur cloud.</summary>
public interface ISyncService
{
    /// <summary>Une synchronisation.</summary>
    Task SynchroniserAsync();

    /// <summary>Lance le cycle de synchronisation.</summary>
    void DemarrerCycle();
}
