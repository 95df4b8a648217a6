using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Génération des documents (factures, reçus, relevés, bilans).</summary>
public interface IDocumentService
{
    /// <summary>
    /// Each method returns the path of the generated file.
    /// </summary>
    Task<string> GenererAsync(Vente vente);
    Task<string> GenererReceptionAsync(Balle balle);
    Task<string> GenererReleveClientAsync(ReleveClient releve);
    Task<string> GenererRecuClientAsync(CreanceVente creance, decimal montantVerse, string note);
    Task<string> GenererRecuFournisseurAsync(DetteBalle dette, decimal montantVerse, string note);
    /// <summary>
    /// payeCumule and salaireMensuel let the receipt show what remains to be paid for the month.
    /// </summary>
    Task<string> GenererRecuSalaireAsync(string employeNom, TypePaiementSalaire type, decimal salaireMensuel,
        decimal montantVerse, decimal payeCumule, int annee, int mois, string note);
    Task<string> GenererBilanPdfAsync(BilanResultat bilan);
    /// <summary>
    /// Same result as GenererBilanPdfAsync, written to a spreadsheet instead.
    /// </summary>
    Task<string> GenererBilanExcelAsync(BilanResultat bilan);
}
