/*
 * Loads the terms of use and privacy texts from embedded assembly resources, picking Arabic or
 * French from the current language.
 */
namespace Obdatix.App.Resources;

using System.IO;

/// <summary>
/// Textes légaux fondateurs au format bilingue FR/AR.
/// </summary>
public static class TextesLegaux
{
    public const string Version = "1.0";

    public static string Cgu() => Lire("cgu");
    public static string Confidentialite() => Lire("confidentialite");

    private static string Lire(string nom)
    {
        var suffixe = LangManager.EstArabe ? "ar" : "fr";
        // For example, "cgu" with Arabic active gives Obdatix.App.Resources.Legal.cgu_ar.txt.
        var ressource = $"Obdatix.App.Resources.Legal.{nom}_{suffixe}.txt";
        using var s = typeof(TextesLegaux).Assembly.GetManifestResourceStream(ressource);
        // If the resource is missing, this returns its bracketed name instead of throwing.
        if (s == null) return $"[{ressource}]";
        using var r = new StreamReader(s);
        return r.ReadToEnd();
    }
}
