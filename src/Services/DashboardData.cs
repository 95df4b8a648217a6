namespace Obdatix.App.Services;

/// <summary>Chiffres du tableau de bord.</summary>
public class DashboardData
{
}
