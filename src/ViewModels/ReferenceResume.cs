namespace Obdatix.App.ViewModels;

/// <summary>Ligne de la liste des références.</summary>
public class ReferenceResume
{
}
