namespace Obdatix.App.ViewModels;

/// <summary>Élément d'une liste de choix.</summary>
public class ItemSelection
{
}
