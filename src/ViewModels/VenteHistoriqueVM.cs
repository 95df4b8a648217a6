/*
 * Turns a sale into display texts for the history list, all computed once in the constructor with
 * fr-FR formatting and the app currency.
 */
using System.Globalization;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.ViewModels;

/// <summary>Ligne de l'historique des ventes.</summary>
public class VenteHistoriqueVM
{
    /// <summary>
    /// Dates and amounts use French formatting whatever the machine settings are.
    /// </summary>
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    public int Id { get; }
    public string Numero { get; }
    public string DateTexte { get; }
    public string ClientNom { get; }
    public string TypeTexte { get; }
    public string TotalTexte { get; }
    public string PayeTexte { get; }
    public string ResteTexte { get; }
    public string StatutTexte { get; }

    /// <summary>La vente doit avoir son client et ses paiements chargés.</summary>
    public VenteHistoriqueVM(Vente v)
    {
        Id = v.Id;
        Numero = v.Numero;
        DateTexte = v.Date.ToString("dd/MM/yyyy HH:mm", Fr);
        ClientNom = v.Client?.Nom ?? Lang.Get("Commun_ClientPassage");
        TypeTexte = Lang.Get(v.Type == TypeVente.Gros ? "Historique_TypeGros" : "Historique_TypeDetail");
        TotalTexte = Montant(v.MontantTTC);
        PayeTexte = Montant(v.MontantPaye);
        ResteTexte = Montant(v.MontantTTC - v.MontantPaye);
        // Returned and cancelled statuses come first; any other status shows credit when TTC
        // exceeds the amount paid, and paid otherwise, including overpayment.
        StatutTexte = Lang.Get(v.Statut switch
        {
            StatutVente.PartiellementRetournee => "Historique_StatutRetour",
            StatutVente.Annulee => "Historique_StatutAnnulee",
            _ => v.MontantTTC > v.MontantPaye ? "Historique_StatutCredit" : "Historique_StatutPayee"
        });
    }

    /// <summary>
    /// N2 under fr-FR gives two decimals with a comma, so 12.5 becomes 12,50, followed by the
    /// currency.
    /// </summary>
    private static string Montant(decimal m) => $"{m.ToString("N2", Fr)} {Lang.Devise}";
}
