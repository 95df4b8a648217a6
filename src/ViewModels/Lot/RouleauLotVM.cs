/*
 * Holds one roll's fixed data and an observable selection flag. Its display strings are rebuilt on
 * each read: the length in French format with two decimals plus the meter unit, and the entry date
 * as day/month/year.
 */
using System.Globalization;

namespace Obdatix.App.ViewModels.Lot;

public partial class RouleauLotVM : ObservableObject
{
    public int RouleauId { get; init; }
    public int CouleurId { get; init; }
    public string CouleurNom { get; init; } = string.Empty;
    public string CodeRouleau { get; init; } = string.Empty;
    public double Longueur { get; init; }
    public DateTime DateEntree { get; init; }

    public string LongueurTexte => Longueur.ToString("N2", Fr) + " " + Resources.Lang.Metre;
    public string DateTexte => DateEntree.ToString("dd/MM/yyyy");

    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    [ObservableProperty] private bool _estSelectionne;
}
