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
        ["Vente_Libelle"] = "Vente {0}",
        ["Vente_StockInsuffisant"] = "Le rouleau {0} n'a plus que {1} {2}.",
        ["Vente_ClientRequis"] = "Une vente à crédit demande un client.",
        ["Vente_AcompteTropEleve"] = "L'acompte dépasse le total TTC.",
        ["Retour_Libelle"] = "Retour vente {0}",
        ["Retour_QuantiteInvalide"] = "Quantité de retour invalide : entre 0 et {0} {1}.",
        ["Caisse_MontantInvalide"] = "Le montant doit être supérieur à zéro.",
        ["Caisse_LibelleRequis"] = "Le libellé est obligatoire.",
        ["Creance_Libelle"] = "Paiement crédit {0}",
        ["Creance_MontantInvalide"] = "Montant invalide : entre 0 et le reste à payer ({0} {1}).",
        ["Historique_TypeDetail"] = "Détail",
        ["Historique_TypeGros"] = "Gros",
        ["Historique_StatutPayee"] = "Payée",
        ["Historique_StatutCredit"] = "À crédit",
        ["Historique_StatutRetour"] = "Retour partiel",
        ["Historique_StatutAnnulee"] = "Annulée",
        // fin des textes français
    };

    private static readonly Dictionary<string, string> Ar = new()
    {
        ["Vente_Libelle"] = "بيع {0}",
        ["Vente_StockInsuffisant"] = "اللفة {0} لم يبق فيها إلا {1} {2}.",
        ["Vente_ClientRequis"] = "البيع بالدين يتطلب زبونا.",
        ["Vente_AcompteTropEleve"] = "التسبيق يتجاوز المبلغ الإجمالي.",
        ["Retour_Libelle"] = "إرجاع بيع {0}",
        ["Retour_QuantiteInvalide"] = "كمية الإرجاع غير صالحة: بين 0 و {0} {1}.",
        ["Caisse_MontantInvalide"] = "يجب أن يكون المبلغ أكبر من الصفر.",
        ["Caisse_LibelleRequis"] = "البيان إلزامي.",
        ["Creance_Libelle"] = "تسديد دين {0}",
        ["Creance_MontantInvalide"] = "مبلغ غير صالح: بين 0 والباقي للدفع ({0} {1}).",
        ["Historique_TypeDetail"] = "تجزئة",
        ["Historique_TypeGros"] = "جملة",
        ["Historique_StatutPayee"] = "مدفوعة",
        ["Historique_StatutCredit"] = "بالدين",
        ["Historique_StatutRetour"] = "إرجاع جزئي",
        ["Historique_StatutAnnulee"] = "ملغاة",
        // fin des textes arabes
    };
}
