using System.Globalization;
using System.Windows.Data;

namespace Obdatix.App.Converters;

/// <summary>
/// Formate un montant en « montant devise » (séparateur des milliers fr-FR),
/// ou « — » si le montant est nul ou négligeable.
///
/// Le convertisseur accepte un paramètre optionnel :
///   - null  : « — » si le montant est nul.
///   - "zero": « 0 devise » explicite, plus lisible qu'un « — » pour une
///     période entièrement vide.
///
/// Implementation : culture fr-FR forcée pour que le séparateur des milliers
/// ne dépende pas de la langue du poste.
/// </summary>
public class MontantDzOuTiret : IValueConverter
{
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Anything that is not a decimal (null, double, int, a string) is treated as zero and so
        // shows the dash.
        var montant = value is decimal d ? d : 0m;
        // Amounts up to half a centime, and all negative amounts, count as empty; 0.004 shows "—",
        // not "0".
        if (montant > 0.005m)
            return $"{montant.ToString("N0", Fr)} {Resources.Lang.Devise}";
        // Any parameter other than the exact string "zero" falls back to the dash.
        return parameter as string == "zero"
            ? $"0 {Resources.Lang.Devise}"
            : "—";
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
