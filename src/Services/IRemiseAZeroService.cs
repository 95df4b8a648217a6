namespace Obdatix.App.Services;

/// <summary>Remise à zéro des données opérationnelles (balles, ventes, paiements…).</summary>
public interface IRemiseAZeroService
{
    /// <summary>
    /// Supprime les données opérationnelles et remet l'application dans son état initial.
    /// </summary>
    Task ReinitialiserAsync();
}
