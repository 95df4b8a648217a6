namespace Obdatix.App.ViewModels;

/// <summary>Ligne de l'arbre du stock, à tout niveau.</summary>
public class LigneStock
{
}
