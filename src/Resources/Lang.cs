using Obdatix.App.Services;

namespace Obdatix.App.Resources;

/// <summary>Langue courante de l'interface, lue dans les réglages (appliquée au démarrage).</summary>
public static class LangManager
{
    public static bool EstArabe => UiSettingsStore.Courant.Langue == "ar";
}

/// <summary>
/// Textes affichés depuis le code, en français et en arabe. Une clé absente se montre telle quelle.
/// </summary>
public static class Lang
{
    public static string Devise => LangManager.EstArabe ? "دج" : "DA";
    public static string Metre => LangManager.EstArabe ? "م" : "m";

    public static string Get(string cle)
        => (LangManager.EstArabe ? Ar : Fr).TryGetValue(cle, out var texte) ? texte : cle;

    private static readonly Dictionary<string, string> Fr = new()
    {
        // fin des textes français
    };

    private static readonly Dictionary<string, string> Ar = new()
    {
        // fin des textes arabes
    };
}
