namespace Obdatix.App.ViewModels;

/// <summary>Fiche détaillée d'une référence.</summary>
public class FicheReferenceDetail
{
}
