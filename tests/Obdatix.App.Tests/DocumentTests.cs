/*
 * Runs DocumentService with fixed company settings to produce each PDF, then reads the pages back
 * with PdfPig and looks for the expected strings. The documents are the invoice, reception note,
 * client statement, receipts and period summary. Amounts are expected with spaces between
 * thousands, a comma for decimals and the suffix "DA". Other tests in this file check the Excel
 * summary cell by cell and the raw ticket bytes from ImpressionService. One test checks that
 * printing fails when no printer is set.
 */
using System.Text;
using ClosedXML.Excel;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using UglyToad.PdfPig;

namespace Obdatix.App.Tests;

public class DocumentTests
{
    /// <summary>
    /// Fixed company data for every document. Saving does nothing.
    /// </summary>
    private sealed class ParametresFictifs : IParametresService
    {
        public Task<ParametresSociete> GetAsync() => Task.FromResult(new ParametresSociete { Nom = "Tissus Atlas", Adresse = "Rue 5, Oran", NIF = "0987" });
        public Task EnregistrerAsync(ParametresSociete parametres) => Task.CompletedTask;
    }

    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own service.
    /// </summary>
    private readonly DocumentService _documents = new(new ParametresFictifs());

    /// <summary>
    /// Checks that the file was written under the data directory's "documents" folder. The pages'
    /// text is then joined so Contains can search every page in one string.
    /// </summary>
    private static string Lire(string chemin)
    {
        Assert.StartsWith(Path.Combine(ObdatixPaths.DataDirectory, "documents"), chemin);
        using var pdf = PdfDocument.Open(chemin);
        return string.Join("\n", pdf.GetPages().Select(p => p.Text));
    }

    /// <summary>
    /// The numbers are consistent: 2.5 m at 600 gives 1500 HT, 19% adds 285 for 1785 TTC, and a
    /// payment of 1000 leaves 785.
    /// </summary>
    private static Vente Vente() => new()
    {
        Numero = "V-0042", Type = TypeVente.Gros, Date = new DateTime(2026, 3, 5), Client = new Client { Nom = "Karim Benali" },
        TauxTva = 19, MontantHT = 1500m, MontantTva = 285m, MontantTTC = 1785m,
        Lignes = [new LigneVente { Designation = "Lin beige", QuantiteMetres = 2.5, PrixMetre = 600m, MontantLigne = 1500m }],
        Paiements = [new PaiementVente { Montant = 1000m }],
    };

    [Fact]
    public async Task Facture_porte_societe_numero_client_lignes_et_totaux()
    {
        var texte = Lire(await _documents.GenererAsync(Vente()));
        // "2,5 m" and "1 500,00 DA" confirm the decimal comma and space grouping in the PDF.
        foreach (var attendu in new[] { "Tissus Atlas", "NIF : 0987", "Facture", "V-0042", "05/03/2026", "Karim Benali", "Lin beige",
                     "2,5 m", "600,00 DA", "1 500,00 DA", "285,00 DA", "1 785,00 DA", "1 000,00 DA", "785,00 DA" })
            Assert.Contains(attendu, texte);
    }

    [Fact]
    public async Task Reception_porte_balle_fournisseur_rouleaux_et_echeances()
    {
        // The rolls add up to 50 + 42.5 = 92.5 m. The total of 90000 minus the 30000 deposit
        // leaves the single 60000 instalment.
        var balle = new Balle
        {
            CodeBalle = "B-17", Fournisseur = new Fournisseur { Nom = "Textiles Sétif" }, Reference = new Reference { Code = "LIN", Nom = "Lin lavé" },
            MontantTotalAchat = 90000m, Acompte = 30000m,
            Echeances = [new EcheancePaiement { DateEcheance = new DateTime(2026, 4, 1), MontantPrevu = 60000m }],
            Gammes = [new Gamme { Nom = "Été", Couleurs = [new Couleur { Nom = "Bleu", Rouleaux = [
                new Rouleau { CodeRouleau = "R1", LongueurInitiale = 50 }, new Rouleau { CodeRouleau = "R2", LongueurInitiale = 42.5 }] }] }],
        };
        var texte = Lire(await _documents.GenererReceptionAsync(balle));
        foreach (var attendu in new[] { "B-17", "Textiles Sétif", "LIN - Lin lavé", "Été", "Bleu", "R2", "42,5 m", "92,5 m", "90 000,00 DA", "30 000,00 DA", "60 000,00 DA", "01/04/2026" })
            Assert.Contains(attendu, texte);
    }

    [Fact]
    public async Task Releve_et_recus_portent_leurs_montants_et_le_reste()
    {
        var releve = new ReleveClient
        {
            Client = new Client { Nom = "Karim Benali" }, TotalVentes = 1785m, TotalPaye = 1000m, TotalReste = 785m,
            Ventes = [new LigneReleve { Numero = "V-0042", MontantTTC = 1785m, MontantPaye = 1000m, Reste = 785m }],
            Paiements = [new PaiementVente { Montant = 1000m, Note = "espèces" }],
        };
        var texte = Lire(await _documents.GenererReleveClientAsync(releve));
        Assert.All(new[] { "Karim Benali", "V-0042", "1 785,00 DA", "espèces", "785,00 DA" }, a => Assert.Contains(a, texte));

        var creance = new CreanceVente { Numero = "V-0042", ClientNom = "Karim Benali", MontantTTC = 1785m, MontantPaye = 1000m, Reste = 785m };
        // A 500 receipt against the 785 still owed leaves 285.
        texte = Lire(await _documents.GenererRecuClientAsync(creance, 500m, "acompte"));
        Assert.All(new[] { "V-0042", "Karim Benali", "500,00 DA", "285,00 DA", "acompte" }, a => Assert.Contains(a, texte));

        var dette = new DetteBalle { CodeBalle = "B-17", FournisseurNom = "Textiles Sétif", MontantTotal = 90000m, MontantPaye = 30000m, Reste = 60000m };
        // 60000 still owed minus the 20000 paid leaves 40000.
        texte = Lire(await _documents.GenererRecuFournisseurAsync(dette, 20000m, ""));
        Assert.All(new[] { "B-17", "Textiles Sétif", "20 000,00 DA", "40 000,00 DA" }, a => Assert.Contains(a, texte));

        texte = Lire(await _documents.GenererRecuSalaireAsync("Amina", TypePaiementSalaire.Avance, 40000m, 10000m, 25000m, 2026, 3, ""));
        // The month and year arguments appear together as "03/2026".
        Assert.All(new[] { "Amina", "Avance", "03/2026", "10 000,00 DA", "25 000,00 DA", "15 000,00 DA" }, a => Assert.Contains(a, texte));
    }

    /// <summary>
    /// Has one cash category entry. Libelle becomes the title "Bilan Mars 2026".
    /// </summary>
    private static BilanResultat Bilan() => new()
    {
        Libelle = "Mars 2026", Debut = new DateTime(2026, 3, 1), Fin = new DateTime(2026, 3, 31), NbVentes = 12,
        VentesTTC = 119000m, VentesHT = 100000m, VentesTva = 19000m, CoutAchat = 60000m, MargeBrute = 40000m,
        EntreesCaisse = 80000m, EntreesParCategorie = { [CategorieCaisse.EncaissementVente] = 80000m }, ValeurStock = 250000m,
    };

    [Fact]
    public async Task Bilan_pdf_porte_la_periode_et_les_chiffres()
    {
        var texte = Lire(await _documents.GenererBilanPdfAsync(Bilan()));
        Assert.All(new[] { "Bilan Mars 2026", "01/03/2026 - 31/03/2026", "12", "119 000,00 DA", "40 000,00 DA", Lang.Get("Doc_Cat_EncaissementVente"), "250 000,00 DA" },
            a => Assert.Contains(a, texte));
    }

    [Fact]
    public async Task Bilan_excel_range_libelles_et_valeurs_numeriques()
    {
        // The value returned by the generator is opened directly by XLWorkbook.
        using var classeur = new XLWorkbook(await _documents.GenererBilanExcelAsync(Bilan()));
        var feuille = classeur.Worksheet(1);
        Assert.Equal("Bilan Mars 2026", feuille.Cell(1, 1).GetString());
        // The first two used rows are skipped. Each remaining row maps its column-1 label to a
        // numeric column-2 value, and ToDictionary throws if two labels repeat.
        var valeurs = feuille.RowsUsed().Skip(2).ToDictionary(r => r.Cell(1).GetString(), r => r.Cell(2).GetDouble());
        Assert.Equal(12, valeurs[Lang.Get("Doc_NbVentes")]);
        Assert.Equal(119000, valeurs[Lang.Get("Doc_VentesTTC")]);
        // Category rows carry three leading spaces in the label, so the lookup key must include
        // them.
        Assert.Equal(80000, valeurs["   " + Lang.Get("Doc_Cat_EncaissementVente")]);
        Assert.Equal(250000, valeurs[Lang.Get("Doc_ValeurStock")]);
    }

    [Theory]
    [InlineData(58, 32, false, false)]
    [InlineData(80, 48, true, true)]
    public void Ticket_de_vente_suit_la_largeur_la_coupe_et_le_tiroir(int papier, int colonnes, bool couper, bool tiroir)
    {
        var octets = ImpressionService.TicketVente(Vente(), new ParametresSociete { Nom = "Tissus Atlas" },
            new UiSettings { LargeurPapierMm = papier, CouperPapier = couper, OuvrirTiroir = tiroir });
        // Latin-1 maps each byte to one character, so the control bytes survive for comparison.
        var texte = Encoding.Latin1.GetString(octets);
        var lignes = texte.Split('\n');
        // A full-width separator line of exactly colonnes dashes must appear.
        Assert.Contains(new string('-', colonnes), lignes);
        // The "Total TTC" line is padded to the full column width.
        Assert.Equal(colonnes, lignes.Single(l => l.StartsWith("Total TTC")).Length);
        Assert.Contains("V-0042", texte);
        Assert.Contains("1 785,00 DA", texte);
        // The ticket ends with this byte sequence only when CouperPapier is set. The drawer
        // sequence below appears only when OuvrirTiroir is set.
        Assert.Equal(couper, texte.EndsWith("\u001dV\u0042\0"));
        Assert.Equal(tiroir, texte.Contains("\u001bp\0"));
    }

    [Fact]
    public async Task Impression_sans_imprimante_choisie_est_refusee()
    {
        // The printer choice lives in shared static settings, so it is saved here and restored in
        // finally for the other tests.
        var avant = UiSettingsStore.Courant.ImprimanteTicket;
        UiSettingsStore.Courant.ImprimanteTicket = null;
        try
        {
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => new ImpressionService(new ParametresFictifs()).ImprimerTicketAsync(Vente()));
            Assert.Equal(Lang.Get("Impr_AucuneImprimante"), ex.Message);
        }
        finally { UiSettingsStore.Courant.ImprimanteTicket = avant; }
    }
}
