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
        ["Finance_Introuvable"] = "Élément introuvable.",
        ["Finance_MontantInvalide"] = "Le montant doit être supérieur à zéro.",
        ["Dette_MontantTropEleve"] = "Le montant dépasse le reste à payer de la balle.",
        ["Dette_LibelleCaisse"] = "Paiement fournisseur, balle",
        ["Salaire_NomVide"] = "Le nom de l'employé est obligatoire.",
        ["Salaire_Negatif"] = "Le salaire ne peut pas être négatif.",
        ["Salaire_Versement"] = "Salaire",
        ["Salaire_Avance"] = "Avance sur salaire",
        ["Bilan_Semaine"] = "Semaine du",
        ["Bilan_Mois"] = "Mois",
        ["Bilan_Annee"] = "Année",
        ["PremiersPas_Boutique"] = "Renseigner la boutique",
        ["PremiersPas_Reference"] = "Créer une première référence",
        ["PremiersPas_Balle"] = "Réceptionner une première balle",
        ["PremiersPas_Vente"] = "Enregistrer une première vente",
        ["PremiersPas_Caisse"] = "Consulter la caisse",
        ["Sauvegarde_ZipInvalide"] = "Ce fichier n'est pas une sauvegarde Obdatix.",
        // fin des textes français
    };

    private static readonly Dictionary<string, string> Ar = new()
    {
        ["Finance_Introuvable"] = "العنصر غير موجود.",
        ["Finance_MontantInvalide"] = "يجب أن يكون المبلغ أكبر من صفر.",
        ["Dette_MontantTropEleve"] = "المبلغ يتجاوز الباقي المستحق على البالة.",
        ["Dette_LibelleCaisse"] = "دفع للمورد، بالة",
        ["Salaire_NomVide"] = "اسم الموظف إلزامي.",
        ["Salaire_Negatif"] = "لا يمكن أن يكون الراتب سالبًا.",
        ["Salaire_Versement"] = "راتب",
        ["Salaire_Avance"] = "تسبيق على الراتب",
        ["Bilan_Semaine"] = "أسبوع",
        ["Bilan_Mois"] = "شهر",
        ["Bilan_Annee"] = "سنة",
        ["PremiersPas_Boutique"] = "إدخال معلومات المحل",
        ["PremiersPas_Reference"] = "إنشاء أول مرجع",
        ["PremiersPas_Balle"] = "استلام أول بالة",
        ["PremiersPas_Vente"] = "تسجيل أول عملية بيع",
        ["PremiersPas_Caisse"] = "الاطلاع على الصندوق",
        ["Sauvegarde_ZipInvalide"] = "هذا الملف ليس نسخة احتياطية من Obdatix.",
        // fin des textes arabes
    };
}
