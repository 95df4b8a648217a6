namespace Obdatix.App.Services;

/// <summary>Données du tableau de bord.</summary>
public interface IDashboardService
{
    /// <summary>
    /// Loads all dashboard data in one call.
    /// </summary>
    Task<DashboardData> ChargerAsync();
}
