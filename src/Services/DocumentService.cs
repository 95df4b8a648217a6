/*
 * Produces PDF documents and a balance spreadsheet, writes them to the documents folder and
 * returns their path. The PDFs cover sale invoices or slips, ball reception notes, client
 * statements, payment receipts and the period balance. Each PDF starts in CommencerAsync, which
 * reads the company settings and builds a DocumentPdf with the header and title. Label/value lines
 * and tables are then added in reading order, and Enregistrer writes the file. File names join the
 * localised title, a business key and a timestamp. The balance PDF and spreadsheet share the same
 * ordered figures from Lignes.
 */
using ClosedXML.Excel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using static Obdatix.App.Services.DocumentPdf;

namespace Obdatix.App.Services;

/// <summary>
/// Écrit les documents (PDF, et le bilan en classeur .xlsx) dans le dossier « documents » des données
/// et renvoie leur chemin ; l'appelant les ouvre.
/// </summary>
public class DocumentService : IDocumentService
{
    /// <summary>
    /// Used only to fetch the company settings printed in each header.
    /// </summary>
    private readonly IParametresService _parametres;

    public DocumentService(IParametresService parametres) => _parametres = parametres;

    /// <summary>
    /// Settings are read again for every document, so the header follows the current company
    /// details.
    /// </summary>
    private async Task<DocumentPdf> CommencerAsync(string titre) => new(await _parametres.GetAsync(), titre);

    /// <summary>Chaque génération écrit un nouveau fichier : un document encore ouvert dans une visionneuse ne bloque pas la suivante.</summary>
    private static string Horodatage => DateTime.Now.ToString("yyyyMMdd_HHmmss");

    /// <summary>Facture (vente en gros) ou bon de vente (détail). Demande les lignes, le client et les paiements chargés.</summary>
    public async Task<string> GenererAsync(Vente vente)
    {
        // Wholesale sales get an invoice title and others a sales slip, and the same title also
        // starts the file name.
        var titre = Lang.Get(vente.Type == TypeVente.Gros ? "Doc_Facture" : "Doc_BonVente");
        var doc = await CommencerAsync(titre);
        doc.Ligne(Lang.Get("Doc_Numero"), vente.Numero);
        doc.Ligne(Lang.Get("Doc_Date"), Date(vente.Date));
        // A sale without a client shows the counter-client label.
        doc.Ligne(Lang.Get("Doc_Client"), vente.Client?.Nom ?? Lang.Get("Doc_ClientComptoir"));
        // The phone line is written only when a non-empty number exists.
        if (vente.Client?.Telephone is { Length: > 0 } tel) doc.Ligne(Lang.Get("Doc_Telephone"), tel);
        doc.Espace();
        // Weights 5, 2, 2, 2 give the designation 5/11 of the width. Only the first column is
        // left-aligned, and the three amount columns are right-aligned.
        doc.Tableau([Lang.Get("Doc_Designation"), Lang.Get("Doc_Metres"), Lang.Get("Doc_PrixMetre"), Lang.Get("Doc_Montant")],
            [5, 2, 2, 2], 1,
            vente.Lignes.Select(l => new[] { l.Designation, Metres(l.QuantiteMetres), Montant(l.PrixMetre), Montant(l.MontantLigne) }));
        doc.Ligne(Lang.Get("Doc_TotalHT"), Montant(vente.MontantHT));
        // The rate uses up to two decimals, so 19 prints as "19 %".
        doc.Ligne($"{Lang.Get("Doc_Tva")} ({vente.TauxTva:0.##} %)", Montant(vente.MontantTva));
        doc.Ligne(Lang.Get("Doc_TotalTTC"), Montant(vente.MontantTTC));
        doc.Ligne(Lang.Get("Doc_Paye"), Montant(vente.MontantPaye));
        // The remainder is computed here as TTC minus paid.
        doc.Ligne(Lang.Get("Doc_Reste"), Montant(vente.MontantTTC - vente.MontantPaye));
        if (!string.IsNullOrWhiteSpace(vente.Note)) doc.Ligne(Lang.Get("Doc_Note"), vente.Note);
        // DocumentPdf.CheminDocument removes characters that are invalid in file names, so a sale
        // number containing "/" is written without it.
        return doc.Enregistrer($"{titre}_{vente.Numero}_{Horodatage}.pdf");
    }

    /// <summary>Bon de réception d'une balle. Demande fournisseur, référence, gammes, couleurs, rouleaux et échéances chargés.</summary>
    public async Task<string> GenererReceptionAsync(Balle balle)
    {
        var doc = await CommencerAsync(Lang.Get("Doc_Reception"));
        doc.Ligne(Lang.Get("Doc_Balle"), balle.CodeBalle);
        doc.Ligne(Lang.Get("Doc_Date"), Date(balle.DateReception));
        doc.Ligne(Lang.Get("Doc_Fournisseur"), balle.Fournisseur?.Nom ?? "");
        doc.Ligne(Lang.Get("Doc_Reference"), balle.Reference is { } r ? $"{r.Code} - {r.Nom}" : "");
        doc.Espace();
        // Rolls are flattened in range, then colour, then roll order, and the list is reused for
        // the metre total.
        var rouleaux = balle.Gammes.SelectMany(g => g.Couleurs.SelectMany(c => c.Rouleaux.Select(ro => (g, c, ro)))).ToList();
        // Weights 3, 3, 3, 2 with three left-aligned text columns, and only the length is
        // right-aligned.
        doc.Tableau([Lang.Get("Doc_Gamme"), Lang.Get("Doc_Couleur"), Lang.Get("Doc_Rouleau"), Lang.Get("Doc_Longueur")],
            [3, 3, 3, 2], 3,
            rouleaux.Select(x => new[] { x.g.Nom, x.c.Code is { Length: > 0 } code ? $"{x.c.Nom} ({code})" : x.c.Nom, x.ro.CodeRouleau, Metres(x.ro.LongueurInitiale) }));
        // The total uses each roll's initial length, not what is left.
        doc.Ligne(Lang.Get("Doc_TotalMetres"), Metres(rouleaux.Sum(x => x.ro.LongueurInitiale)));
        doc.Ligne(Lang.Get("Doc_MontantAchat"), Montant(balle.MontantTotalAchat));
        doc.Ligne(Lang.Get("Doc_Acompte"), Montant(balle.Acompte));
        doc.Ligne(Lang.Get("Doc_Reste"), Montant(balle.ResteDu));
        // The schedule section appears only when the ball has due dates.
        if (balle.Echeances.Count > 0)
        {
            doc.Espace();
            doc.Texte(Lang.Get("Doc_Echeances"), true);
            // Due dates are listed oldest first, with the date as the only left-aligned column.
            doc.Tableau([Lang.Get("Doc_Date"), Lang.Get("Doc_Montant"), Lang.Get("Doc_Paye")], [2, 2, 2], 1,
                balle.Echeances.OrderBy(e => e.DateEcheance).Select(e => new[] { Date(e.DateEcheance), Montant(e.MontantPrevu), Montant(e.MontantPaye) }));
        }
        if (!string.IsNullOrWhiteSpace(balle.Note)) doc.Ligne(Lang.Get("Doc_Note"), balle.Note);
        return doc.Enregistrer($"{Lang.Get("Doc_Reception")}_{balle.CodeBalle}_{Horodatage}.pdf");
    }

    public async Task<string> GenererReleveClientAsync(ReleveClient releve)
    {
        var doc = await CommencerAsync(Lang.Get("Doc_Releve"));
        doc.Ligne(Lang.Get("Doc_Client"), releve.Client.Nom);
        if (releve.Client.Telephone is { Length: > 0 } tel) doc.Ligne(Lang.Get("Doc_Telephone"), tel);
        if (releve.Client.Adresse is { Length: > 0 } adr) doc.Ligne(Lang.Get("Doc_Adresse"), adr);
        // The statement is dated at the moment it is generated.
        doc.Ligne(Lang.Get("Doc_Date"), Date(DateTime.Now));
        doc.Espace();
        doc.Texte(Lang.Get("Doc_Ventes"), true);
        doc.Tableau([Lang.Get("Doc_Numero"), Lang.Get("Doc_Date"), Lang.Get("Doc_TotalTTC"), Lang.Get("Doc_Paye"), Lang.Get("Doc_Reste")],
            [2, 2, 2, 2, 2], 2,
            releve.Ventes.Select(v => new[] { v.Numero, Date(v.Date), Montant(v.MontantTTC), Montant(v.MontantPaye), Montant(v.Reste) }));
        // A payment with a null note prints an empty cell.
        doc.Texte(Lang.Get("Doc_Paiements"), true);
        doc.Tableau([Lang.Get("Doc_Date"), Lang.Get("Doc_Note"), Lang.Get("Doc_Montant")], [2, 5, 2], 2,
            releve.Paiements.Select(p => new[] { Date(p.Date), p.Note ?? "", Montant(p.Montant) }));
        doc.Ligne(Lang.Get("Doc_TotalVentes"), Montant(releve.TotalVentes));
        doc.Ligne(Lang.Get("Doc_TotalPaye"), Montant(releve.TotalPaye));
        doc.Ligne(Lang.Get("Doc_Reste"), Montant(releve.TotalReste));
        // The client name goes into the file name, with any invalid characters dropped.
        return doc.Enregistrer($"{Lang.Get("Doc_Releve")}_{releve.Client.Nom}_{Horodatage}.pdf");
    }

    /// <summary>Reçu d'un versement sur une créance ; <paramref name="creance"/> est l'état d'avant le versement.</summary>
    public async Task<string> GenererRecuClientAsync(CreanceVente creance, decimal montantVerse, string note)
    {
        var doc = await CommencerAsync(Lang.Get("Doc_RecuClient"));
        doc.Ligne(Lang.Get("Doc_Date"), Date(DateTime.Now));
        doc.Ligne(Lang.Get("Doc_Client"), creance.ClientNom);
        doc.Ligne(Lang.Get("Doc_Numero"), $"{creance.Numero} ({Date(creance.Date)})");
        doc.Ligne(Lang.Get("Doc_TotalTTC"), Montant(creance.MontantTTC));
        doc.Ligne(Lang.Get("Doc_DejaPaye"), Montant(creance.MontantPaye));
        doc.Ligne(Lang.Get("Doc_Versement"), Montant(montantVerse));
        // The snapshot predates the payment, so the new remainder subtracts the amount paid now: a
        // remainder of 300 with 100 paid gives 200.
        doc.Ligne(Lang.Get("Doc_Reste"), Montant(creance.Reste - montantVerse));
        if (!string.IsNullOrWhiteSpace(note)) doc.Ligne(Lang.Get("Doc_Note"), note);
        return doc.Enregistrer($"{Lang.Get("Doc_RecuClient")}_{creance.Numero}_{Horodatage}.pdf");
    }

    /// <summary>Reçu d'un versement au fournisseur ; <paramref name="dette"/> est l'état d'avant le versement.</summary>
    public async Task<string> GenererRecuFournisseurAsync(DetteBalle dette, decimal montantVerse, string note)
    {
        var doc = await CommencerAsync(Lang.Get("Doc_RecuFournisseur"));
        doc.Ligne(Lang.Get("Doc_Date"), Date(DateTime.Now));
        doc.Ligne(Lang.Get("Doc_Fournisseur"), dette.FournisseurNom);
        doc.Ligne(Lang.Get("Doc_Balle"), dette.CodeBalle);
        doc.Ligne(Lang.Get("Doc_MontantAchat"), Montant(dette.MontantTotal));
        doc.Ligne(Lang.Get("Doc_DejaPaye"), Montant(dette.MontantPaye));
        doc.Ligne(Lang.Get("Doc_Versement"), Montant(montantVerse));
        // Same rule as the client receipt: a debt of 1000 with 250 paid shows 750.
        doc.Ligne(Lang.Get("Doc_Reste"), Montant(dette.Reste - montantVerse));
        if (!string.IsNullOrWhiteSpace(note)) doc.Ligne(Lang.Get("Doc_Note"), note);
        return doc.Enregistrer($"{Lang.Get("Doc_RecuFournisseur")}_{dette.CodeBalle}_{Horodatage}.pdf");
    }

    /// <summary><paramref name="payeCumule"/> compte déjà ce versement : le reste du mois en découle.</summary>
    public async Task<string> GenererRecuSalaireAsync(string employeNom, TypePaiementSalaire type, decimal salaireMensuel,
        decimal montantVerse, decimal payeCumule, int annee, int mois, string note)
    {
        var doc = await CommencerAsync(Lang.Get("Doc_RecuSalaire"));
        doc.Ligne(Lang.Get("Doc_Date"), Date(DateTime.Now));
        doc.Ligne(Lang.Get("Doc_Employe"), employeNom);
        doc.Ligne(Lang.Get("Doc_Type"), Lang.Get(type == TypePaiementSalaire.Avance ? "Doc_Avance" : "Doc_Salaire"));
        // The month is padded to two digits before the year.
        doc.Ligne(Lang.Get("Doc_Periode"), $"{mois:00}/{annee}");
        doc.Ligne(Lang.Get("Doc_SalaireMensuel"), Montant(salaireMensuel));
        doc.Ligne(Lang.Get("Doc_Versement"), Montant(montantVerse));
        doc.Ligne(Lang.Get("Doc_PayeMois"), Montant(payeCumule));
        // The remainder never goes below zero: a salary of 40000 with 45000 paid shows 0.
        doc.Ligne(Lang.Get("Doc_Reste"), Montant(Math.Max(0, salaireMensuel - payeCumule)));
        if (!string.IsNullOrWhiteSpace(note)) doc.Ligne(Lang.Get("Doc_Note"), note);
        return doc.Enregistrer($"{Lang.Get("Doc_RecuSalaire")}_{employeNom}_{Horodatage}.pdf");
    }

    public async Task<string> GenererBilanPdfAsync(BilanResultat bilan)
    {
        var doc = await CommencerAsync($"{Lang.Get("Doc_Bilan")} {bilan.Libelle}");
        doc.Ligne(Lang.Get("Doc_Periode"), Periode(bilan));
        doc.Espace();
        foreach (var (libelle, valeur) in Lignes(bilan))
            doc.Ligne(libelle, valeur is decimal m ? Montant(m) : valeur.ToString()!);
        // The period's start and end dates go into the file name as yyyyMMdd before the timestamp.
        return doc.Enregistrer($"{Lang.Get("Doc_Bilan")}_{bilan.Debut:yyyyMMdd}_{bilan.Fin:yyyyMMdd}_{Horodatage}.pdf");
    }

    public async Task<string> GenererBilanExcelAsync(BilanResultat bilan)
    {
        // The using disposes the workbook once the save has finished.
        using var classeur = new XLWorkbook();
        var feuille = classeur.AddWorksheet(Lang.Get("Doc_Bilan"));
        feuille.Cell(1, 1).Value = $"{Lang.Get("Doc_Bilan")} {bilan.Libelle}";
        feuille.Cell(1, 1).Style.Font.Bold = true;
        feuille.Cell(2, 1).Value = Lang.Get("Doc_Periode");
        feuille.Cell(2, 2).Value = Periode(bilan);
        // Figures start on row 4, leaving row 3 empty under the period.
        var ligne = 4;
        foreach (var (libelle, valeur) in Lignes(bilan))
        {
            feuille.Cell(ligne, 1).Value = libelle;
            var cellule = feuille.Cell(ligne++, 2);
            if (valeur is decimal m)
            {
                cellule.Value = m;
                // The value stays numeric in the cell, and the format only adds separators and the
                // currency suffix.
                cellule.Style.NumberFormat.Format = $"#,##0.00 \"{Lang.Devise}\"";
            }
            else cellule.Value = (int)valeur;
        }
        // Column widths are fitted after all the cells have been filled.
        feuille.Columns().AdjustToContents();
        var chemin = CheminDocument($"{Lang.Get("Doc_Bilan")}_{bilan.Debut:yyyyMMdd}_{bilan.Fin:yyyyMMdd}_{Horodatage}.xlsx");
        // The save runs on the thread pool so the calling thread is not held while the file is
        // written.
        await Task.Run(() => classeur.SaveAs(chemin));
        return chemin;
    }

    private static string Periode(BilanResultat bilan) => $"{Date(bilan.Debut)} - {Date(bilan.Fin)}";

    /// <summary>Les chiffres du bilan dans l'ordre du document : un libellé et un nombre (int) ou un montant (decimal).</summary>
    private static IEnumerable<(string, object)> Lignes(BilanResultat b)
    {
        // This order drives both the PDF and the spreadsheet. Category sub-lines follow their
        // total, indented by three spaces.
        yield return (Lang.Get("Doc_NbVentes"), b.NbVentes);
        yield return (Lang.Get("Doc_VentesHT"), b.VentesHT);
        yield return (Lang.Get("Doc_Tva"), b.VentesTva);
        yield return (Lang.Get("Doc_VentesTTC"), b.VentesTTC);
        yield return (Lang.Get("Doc_CoutAchat"), b.CoutAchat);
        yield return (Lang.Get("Doc_MargeBrute"), b.MargeBrute);
        yield return (Lang.Get("Doc_EntreesCaisse"), b.EntreesCaisse);
        // Each category label is looked up under "Doc_Cat_" followed by the category name.
        foreach (var (categorie, montant) in b.EntreesParCategorie) yield return ("   " + Lang.Get("Doc_Cat_" + categorie), montant);
        yield return (Lang.Get("Doc_SortiesCaisse"), b.SortiesCaisse);
        foreach (var (categorie, montant) in b.SortiesParCategorie) yield return ("   " + Lang.Get("Doc_Cat_" + categorie), montant);
        yield return (Lang.Get("Doc_SalairesPayes"), b.SalairesPayes);
        yield return (Lang.Get("Doc_AchatsBalles"), b.AchatsBalles);
        yield return (Lang.Get("Doc_CreancesEnCours"), b.CreancesEnCours);
        yield return (Lang.Get("Doc_DettesEnCours"), b.DettesEnCours);
        yield return (Lang.Get("Doc_ValeurStock"), b.ValeurStock);
    }
}
