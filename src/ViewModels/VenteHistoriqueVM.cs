namespace Obdatix.App.ViewModels;

/// <summary>Ligne de l'historique des ventes.</summary>
public class VenteHistoriqueVM
{
}
