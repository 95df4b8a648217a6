using System.Windows.Media;

namespace Obdatix.App.ViewModels;

/// <summary>
/// Positional record, so equality compares swatch, name and share text.
/// </summary>
public record LegendeGammeItem(Brush Pastille, string Nom, string PartTexte);

/// <summary>
/// Bar height and animation delay have no unit or range enforced here.
/// </summary>
public record BarreVenteItem(double Hauteur, bool Chaude, double Delai);
