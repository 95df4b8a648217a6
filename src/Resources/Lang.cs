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
        ["Lic_Valide"] = "Licence valide.",
        ["Lic_Malformee"] = "Clé de licence illisible.",
        ["Lic_AutreMachine"] = "Cette clé de licence est liée à une autre machine.",
        ["Lic_Expiree"] = "Cette clé de licence a expiré.",
        ["Lic_Signature"] = "La signature de la clé de licence n'est pas valide.",
        ["Maj_HashInvalide"] = "Le fichier téléchargé est altéré (empreinte SHA-256 différente).",
        // fin des textes français
    };

    private static readonly Dictionary<string, string> Ar = new()
    {
        ["Lic_Valide"] = "الترخيص صالح.",
        ["Lic_Malformee"] = "مفتاح الترخيص غير مقروء.",
        ["Lic_AutreMachine"] = "مفتاح الترخيص هذا مرتبط بجهاز آخر.",
        ["Lic_Expiree"] = "انتهت صلاحية مفتاح الترخيص هذا.",
        ["Lic_Signature"] = "توقيع مفتاح الترخيص غير صالح.",
        ["Maj_HashInvalide"] = "الملف الذي تم تنزيله معطوب (بصمة SHA-256 مختلفة).",
        // fin des textes arabes
    };
}
