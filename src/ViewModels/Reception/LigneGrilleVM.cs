/*
 * One editable grid row of observable fields describing a roll; Copier builds a new row from its
 * values.
 */
namespace Obdatix.App.ViewModels.Reception;

public partial class LigneGrilleVM : ObservableObject
{
    [ObservableProperty] private string _gamme = string.Empty;
    [ObservableProperty] private string _couleur = string.Empty;
    [ObservableProperty] private string _codeRouleau = string.Empty;
    [ObservableProperty] private double _longueurInitiale;
    [ObservableProperty] private string? _emplacement;

    /// <summary>
    /// When inclureCode is false, the copy's roll code is left empty while Gamme, Couleur,
    /// LongueurInitiale and Emplacement are carried over.
    /// </summary>
    public LigneGrilleVM Copier(bool inclureCode) => new()
    {
        Gamme = Gamme,
        Couleur = Couleur,
        CodeRouleau = inclureCode ? CodeRouleau : string.Empty,
        LongueurInitiale = LongueurInitiale,
        Emplacement = Emplacement,
    };
}
