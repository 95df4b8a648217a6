namespace Obdatix.App.ViewModels;

/// <summary>Gravité d'un constat ou d'une alerte.</summary>
public enum GraviteNotif
{
    /// <summary>
    /// Members have no explicit values, so reordering them changes their integers.
    /// </summary>
    Info,
    Avertissement,
    Critique
}
