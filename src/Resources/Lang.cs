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
        ["Nav_TableauDeBord"] = "Tableau de bord",
        ["Nav_Stock"] = "Stock",
        ["Nav_Ventes"] = "Ventes",
        ["Nav_Clients"] = "Clients",
        ["Nav_Fournisseurs"] = "Fournisseurs",
        ["Compte_IdentifiantInvalide"] = "L'identifiant ne doit contenir que des lettres et des chiffres.",
        ["Compte_MdpInvalide"] = "Le mot de passe doit compter au moins 4 lettres ou chiffres, sans autre caractère.",
        ["Compte_ConditionsRequises"] = "Vous devez accepter les conditions d'utilisation.",
        ["Onb_NomRequis"] = "Le nom de la société est obligatoire.",
        ["Onb_TelephoneInvalide"] = "Le numéro de téléphone n'est pas valide.",
        ["Onb_EmailInvalide"] = "L'adresse e-mail n'est pas valide.",
        ["Notif_StockBas"] = "Stock bas",
        ["Notif_StockBasDetail"] = "{0} article(s) sous le seuil d'alerte",
        ["Notif_Echeances"] = "Échéances en retard",
        ["Notif_EcheancesDetail"] = "{0} balle(s) avec une échéance fournisseur dépassée",
        ["Notif_Creances"] = "Crédits clients en retard",
        ["Notif_CreancesDetail"] = "{0} vente(s) à crédit non réglée(s) à l'échéance",
        ["Notif_Paie"] = "Salaires à verser",
        ["Notif_PaieDetail"] = "Jour de paie dans {0} jour(s)",
        ["Notif_Essai"] = "Période d'essai",
        ["Notif_EssaiDetail"] = "{0} jour(s) d'essai restant(s)",
        ["Notif_Maj"] = "Mise à jour disponible",
        // fin des textes français
    };

    private static readonly Dictionary<string, string> Ar = new()
    {
        ["Nav_TableauDeBord"] = "لوحة القيادة",
        ["Nav_Stock"] = "المخزون",
        ["Nav_Ventes"] = "المبيعات",
        ["Nav_Clients"] = "الزبائن",
        ["Nav_Fournisseurs"] = "الموردون",
        ["Compte_IdentifiantInvalide"] = "يجب أن يحتوي اسم المستخدم على حروف وأرقام فقط.",
        ["Compte_MdpInvalide"] = "يجب أن تتكون كلمة المرور من 4 حروف أو أرقام على الأقل، دون أي رمز آخر.",
        ["Compte_ConditionsRequises"] = "يجب عليك قبول شروط الاستخدام.",
        ["Onb_NomRequis"] = "اسم الشركة إلزامي.",
        ["Onb_TelephoneInvalide"] = "رقم الهاتف غير صالح.",
        ["Onb_EmailInvalide"] = "البريد الإلكتروني غير صالح.",
        ["Notif_StockBas"] = "مخزون منخفض",
        ["Notif_StockBasDetail"] = "{0} صنف تحت حد التنبيه",
        ["Notif_Echeances"] = "أقساط متأخرة",
        ["Notif_EcheancesDetail"] = "{0} بالة بقسط مورد متجاوز",
        ["Notif_Creances"] = "ديون زبائن متأخرة",
        ["Notif_CreancesDetail"] = "{0} بيع بالدين غير مسدد في موعده",
        ["Notif_Paie"] = "رواتب مستحقة",
        ["Notif_PaieDetail"] = "يوم الدفع بعد {0} يوم",
        ["Notif_Essai"] = "الفترة التجريبية",
        ["Notif_EssaiDetail"] = "{0} يوم متبقٍ من الفترة التجريبية",
        ["Notif_Maj"] = "تحديث متوفر",
        // fin des textes arabes
    };
}
