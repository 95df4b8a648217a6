namespace Obdatix.App.Services;

/// <summary>État de la période d'essai.</summary>
public interface IEssaiService
{
    /// <summary>
    /// Synchronous: it returns the current trial state.
    /// </summary>
    InfoEssai Etat();
}
