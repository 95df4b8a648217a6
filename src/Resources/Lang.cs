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
        ["Type_Reference"] = "Référence",
        ["Type_Balle"] = "Balle",
        ["Type_Gamme"] = "Gamme",
        ["Type_Couleur"] = "Couleur",
        ["Type_Rouleau"] = "Rouleau",
        ["Fiche_Code"] = "Code",
        ["Fiche_Nom"] = "Nom",
        ["Fiche_Categorie"] = "Catégorie",
        ["Fiche_Matiere"] = "Matière",
        ["Fiche_Motif"] = "Motif",
        ["Fiche_LargeurCm"] = "Largeur (cm)",
        ["Fiche_GrammageGm2"] = "Grammage (g/m²)",
        ["Fiche_Fournisseur"] = "Fournisseur",
        ["Fiche_DateReception"] = "Date de réception",
        ["Fiche_Note"] = "Note",
        ["Fiche_LongueurInitiale"] = "Longueur initiale (m)",
        ["Fiche_DateEntree"] = "Date d'entrée",
        ["Fiche_Emplacement"] = "Emplacement",
        ["Fiche_Statut"] = "Statut",
        ["Fiche_MetresRestants"] = "Mètres restants",
        ["Fiche_Rouleaux"] = "Rouleaux",
        ["Statut_Disponible"] = "Disponible",
        ["Statut_Epuise"] = "Épuisé",
        ["Statut_Reserve"] = "Réservé",
        ["Statut_Retire"] = "Retiré",
        ["Stock_Introuvable"] = "Cet élément du stock n'existe plus.",
        ["Reception_CodeRouleauExiste"] = "Le code de rouleau « {0} » existe déjà en stock.",
        ["Reception_AcompteLibelle"] = "Acompte balle {0}",
        // fin des textes français
    };

    private static readonly Dictionary<string, string> Ar = new()
    {
        ["Type_Reference"] = "مرجع",
        ["Type_Balle"] = "بالة",
        ["Type_Gamme"] = "تشكيلة",
        ["Type_Couleur"] = "لون",
        ["Type_Rouleau"] = "لفة",
        ["Fiche_Code"] = "الرمز",
        ["Fiche_Nom"] = "الاسم",
        ["Fiche_Categorie"] = "الفئة",
        ["Fiche_Matiere"] = "المادة",
        ["Fiche_Motif"] = "النقشة",
        ["Fiche_LargeurCm"] = "العرض (سم)",
        ["Fiche_GrammageGm2"] = "الوزن (غ/م²)",
        ["Fiche_Fournisseur"] = "المورد",
        ["Fiche_DateReception"] = "تاريخ الاستلام",
        ["Fiche_Note"] = "ملاحظة",
        ["Fiche_LongueurInitiale"] = "الطول الأولي (م)",
        ["Fiche_DateEntree"] = "تاريخ الدخول",
        ["Fiche_Emplacement"] = "الموقع",
        ["Fiche_Statut"] = "الحالة",
        ["Fiche_MetresRestants"] = "الأمتار المتبقية",
        ["Fiche_Rouleaux"] = "اللفات",
        ["Statut_Disponible"] = "متوفر",
        ["Statut_Epuise"] = "منتهٍ",
        ["Statut_Reserve"] = "محجوز",
        ["Statut_Retire"] = "مسحوب",
        ["Stock_Introuvable"] = "هذا العنصر لم يعد موجودا في المخزون.",
        ["Reception_CodeRouleauExiste"] = "رمز اللفة « {0} » موجود مسبقا في المخزون.",
        ["Reception_AcompteLibelle"] = "دفعة مسبقة للبالة {0}",
        // fin des textes arabes
    };
}
