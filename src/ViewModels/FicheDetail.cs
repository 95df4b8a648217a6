namespace Obdatix.App.ViewModels;

/// <summary>Caractéristiques et photo de l'élément choisi dans l'arbre.</summary>
public class FicheDetail
{
}
