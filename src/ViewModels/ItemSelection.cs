namespace Obdatix.App.ViewModels;

/// <summary>Élément d'une liste de choix.</summary>
public class ItemSelection
{
    public int Id { get; init; }
    public string Libelle { get; init; } = string.Empty;

    public override string ToString() => Libelle;
}
