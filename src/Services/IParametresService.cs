using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Lit et met à jour les paramètres de la société.</summary>
public interface IParametresService
{
    /// <summary>Renvoie les paramètres de la société.</summary>
    Task<ParametresSociete> GetAsync();

    /// <summary>
    /// Saves the company settings passed in.
    /// </summary>
    Task EnregistrerAsync(ParametresSociete parametres);
}
