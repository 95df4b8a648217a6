namespace Obdatix.App.Models;

public static class Avatar
{
    /// <summary>
    /// Calcule les initiales à afficher dans un avatar.
    /// Prend 2 caractères maximum.
    /// </summary>
    public static string Initiales(string? nom)
    {
        // Null, empty or blank names show a dash rather than throwing.
        if (string.IsNullOrWhiteSpace(nom)) return "—";
        var parts = nom.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Two or more words give the first letters of the first two, e.g. "Ali Ben Omar" gives
        // "AB".
        var brut = parts.Length >= 2
            ? $"{parts[0][0]}{parts[1][0]}"
            : nom.Trim();
        // A single word keeps its first two characters, e.g. "Nora" gives "NO".
        if (brut.Length > 2) brut = brut.Substring(0, 2);
        return brut.ToUpperInvariant();
    }
}
