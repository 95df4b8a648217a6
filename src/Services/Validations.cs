using System.Text.RegularExpressions;

namespace Obdatix.App.Services;

/// <summary>Validations de formulaires communes aux boîtes de dialogue d'édition.</summary>
public static class Validations
{
    /// <summary>
    /// ASCII only: accented and Arabic letters are refused.
    /// </summary>
    private static readonly Regex AlphaNum = new(@"^[A-Za-z0-9]+$", RegexOptions.Compiled);
    /// <summary>
    /// This requires a dot somewhere after the "@", but not that it is the last one.
    /// </summary>
    private static readonly Regex Email = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);
    private static readonly Regex TelChars = new(@"^[0-9+()\s.\-]+$", RegexOptions.Compiled);

    /// <summary>Chiffres, lettres ASCII, non vide : la règle d'un code d'identification.</summary>
    public static bool EstAlphaNum(string s) => !string.IsNullOrEmpty(s) && AlphaNum.IsMatch(s);

    /// <summary>Adresse électronique simple (un @, un point après).</summary>
    public static bool EstEmail(string s) => !string.IsNullOrWhiteSpace(s) && Email.IsMatch(s.Trim());

    /// <summary>Numéro de téléphone: chiffres, +, espaces, parenthèses, points, tirets. Au moins 6 chiffres.</summary>
    public static bool EstTelephone(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return false;
        var v = s.Trim();
        // Counting digits stops strings made only of separators, such as "+() -", from passing.
        return TelChars.IsMatch(v) && v.Count(char.IsDigit) >= 6;
    }
}
