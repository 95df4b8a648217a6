namespace Obdatix.App.Services;

/// <summary>Noms de couleurs déjà saisis.</summary>
public interface ICouleurConnueService
{
    Task<List<string>> GetNomsAsync();
    /// <summary>
    /// Stores colour names so they can be offered again.
    /// </summary>
    Task MemoriserAsync(IEnumerable<string> noms);
}
