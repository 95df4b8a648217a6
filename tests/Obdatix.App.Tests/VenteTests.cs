/*
 * Exercises VenteService, CaisseService and CreanceService over a new database per test. The
 * constructor seeds one reference with an indicative purchase price of 40, one client, and a bale
 * whose Bleu colour holds roll A1 (10 m) and roll A2 (5 m). Vente builds a single-line sale at 19
 * % VAT and 100 per metre by default. Each test then traces how sales, returns, payments and
 * manual entries move roll lengths, statuses, receivables and the cash balance, and which inputs
 * are refused with nothing saved.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

public class VenteTests
{
    private readonly IDbContextFactory<ObdatixDbContext> _f = TestDb.Creer();
    private readonly VenteService _ventes;
    private readonly CaisseService _caisse;
    private readonly CreanceService _creances;
    private readonly Reference _ref = new() { Code = "R1", Nom = "Lin", PrixAchatMetreIndicatif = 40 };
    private readonly Client _client = new() { Nom = "Amine" };
    /// <summary>
    /// These are filled in the constructor; SaveChanges gives the tracked instances their generated
    /// Ids, which later code uses.
    /// </summary>
    private Couleur _couleur = null!;
    private Rouleau _r1 = null!, _r2 = null!;

    public VenteTests()
    {
        _ventes = new(_f); _caisse = new(_f); _creances = new(_f);
        // The context is synchronous because a constructor cannot await.
        using var db = _f.CreateDbContext();
        _r1 = new() { CodeRouleau = "A1", LongueurInitiale = 10, LongueurRestante = 10 };
        _r2 = new() { CodeRouleau = "A2", LongueurInitiale = 5, LongueurRestante = 5 };
        _couleur = new() { Nom = "Bleu", Rouleaux = { _r1, _r2 } };
        // Adding the bale inserts its new reference, supplier, range, colour and both rolls in one
        // save.
        db.Balles.Add(new Balle
        {
            CodeBalle = "B1", Reference = _ref, Fournisseur = new Fournisseur { Nom = "F" },
            Gammes = { new Gamme { Nom = "G", Couleurs = { _couleur } } }
        });
        db.Clients.Add(_client);
        db.SaveChanges();
    }

    /// <summary>
    /// Builds a sale line against a roll by its Id, with VAT fixed at 19 %; for example, 4 m × 100
    /// gives 400 excluding VAT.
    /// </summary>
    private static Vente Vente(int? clientId, Rouleau r, double metres, decimal prix = 100, DateTime? date = null) => new()
    {
        ClientId = clientId, TauxTva = 19, Date = date ?? DateTime.Now,
        Lignes = { new LigneVente { RouleauId = r.Id, Designation = "Lin bleu", QuantiteMetres = metres, PrixMetre = prix } }
    };

    /// <summary>
    /// By default a credit sale is 4 m from A1 to the client: 476 including VAT, with 100 paid up
    /// front and 376 left owing.
    /// </summary>
    private async Task<Vente> Credit(double metres = 4, decimal acompte = 100)
        => await _ventes.EnregistrerVenteAsync(Vente(_client.Id, _r1, metres), ModePaiementVente.Credit, acompte);

    [Fact]
    public async Task Vente_comptant_puis_a_credit_suivent_stock_paiements_et_caisse()
    {
        var v1 = await _ventes.EnregistrerVenteAsync(Vente(null, _r1, 4), ModePaiementVente.Comptant, 0);
        var v2 = await _ventes.EnregistrerVenteAsync(Vente(_client.Id, _r1, 6, 90), ModePaiementVente.Credit, 100);

        // Sale numbers take the form V, the year and a four-digit counter, which increases per
        // sale.
        Assert.Equal($"V{DateTime.Now.Year}-0001", v1.Numero);
        Assert.Equal($"V{DateTime.Now.Year}-0002", v2.Numero);
        // 4 m × 100 = 400, VAT 19 % = 76, total 476. The line keeps a snapshot of the reference's
        // purchase price, 40.
        Assert.Equal((400m, 76m, 476m, 40m), (v1.MontantHT, v1.MontantTva, v1.MontantTTC, v1.Lignes.First().PrixAchatIndicatifSnapshot));
        await using var db = await _f.CreateDbContextAsync();
        var r = await db.Rouleaux.FindAsync(_r1.Id);
        // A1 loses 4 then 6 metres, reaching 0, and becomes Epuise.
        Assert.Equal((0d, StatutRouleau.Epuise), (r!.LongueurRestante, r.Statut));
        Assert.Equal(2, db.MouvementsStock.Count(m => m.Type == TypeMouvement.Sortie && m.RouleauId == _r1.Id));
        // The cash sale is paid in full (476), while the credit sale records only its 100 deposit.
        Assert.Equal(new[] { 476m, 100m }, db.PaiementsVente.OrderBy(p => p.Id).Select(p => p.Montant).ToArray());
        Assert.Equal(2, db.MouvementsCaisse.Count(m => m.Categorie == CategorieCaisse.EncaissementVente && m.VenteId != null));
        // The cash balance is 476 + 100 = 576.
        Assert.Equal(576m, await _caisse.GetSoldeAsync());
        // The last price is looked up per client and colour; the second sale at 90 is the latest,
        // and an unknown colour gives null.
        Assert.Equal(90m, await _ventes.GetDernierPrixAsync(_client.Id, _couleur.Id));
        Assert.Null(await _ventes.GetDernierPrixAsync(_client.Id, _couleur.Id + 1));
    }

    [Fact]
    public async Task Historique_filtre_par_client_reference_et_dates()
    {
        await using (var db = await _f.CreateDbContextAsync())
        {
            db.References.Add(new Reference { Code = "R2", Nom = "Soie" });
            await db.SaveChangesAsync();
        }
        // The three sales reach the reference three ways: a by roll, b by colour Id, and c by the
        // second reference's Id.
        var a = await _ventes.EnregistrerVenteAsync(Vente(null, _r1, 1, date: new DateTime(2026, 3, 1, 10, 0, 0)), ModePaiementVente.Comptant, 0);
        var b = new Vente { ClientId = _client.Id, Date = new DateTime(2026, 3, 5, 10, 0, 0), Lignes = { new LigneVente { CouleurId = _couleur.Id, QuantiteMetres = 1, PrixMetre = 100 } } };
        await _ventes.EnregistrerVenteAsync(b, ModePaiementVente.Comptant, 0);
        var c = new Vente { Date = new DateTime(2026, 3, 9), Lignes = { new LigneVente { ReferenceId = _ref.Id + 1, QuantiteMetres = 1, PrixMetre = 5 } } };
        await _ventes.EnregistrerVenteAsync(c, ModePaiementVente.Comptant, 0);

        var ids = async (VenteFiltre f) => (await _ventes.GetVentesAsync(f)).Select(v => v.Id).ToArray();
        // With no filter, sales come back newest first.
        Assert.Equal(new[] { c.Id, b.Id, a.Id }, await ids(new()));
        Assert.Equal(new[] { b.Id }, await ids(new() { ClientId = _client.Id }));
        // The reference filter finds a and b even though their lines name a roll or a colour
        // rather than the reference.
        Assert.Equal(new[] { b.Id, a.Id }, await ids(new() { ReferenceId = _ref.Id }));
        Assert.Equal(new[] { c.Id }, await ids(new() { ReferenceId = _ref.Id + 1 }));
        var detail = await _ventes.GetVenteAsync(b.Id);
        // The detail loads the client, the lines, and the one payment a cash sale records.
        Assert.Equal(("Amine", 1, 1), (detail!.Client!.Nom, detail.Lignes.Count, detail.Paiements.Count));
        Assert.Null(await _ventes.GetVenteAsync(999));
    }

    [Fact]
    public async Task Le_filtre_Au_prend_toute_la_journee_et_Du_commence_a_minuit()
    {
        // The dates straddle both bounds: one minute before the 10th, midnight on the 10th, one
        // minute before the 13th, and midnight on the 13th.
        var jours = new[] { new DateTime(2026, 4, 9, 23, 59, 0), new DateTime(2026, 4, 10), new DateTime(2026, 4, 12, 23, 59, 0), new DateTime(2026, 4, 13) };
        var ventes = new List<Vente>();
        foreach (var d in jours) ventes.Add(await _ventes.EnregistrerVenteAsync(Vente(null, _r1, 1, date: d), ModePaiementVente.Comptant, 0));

        // Du at 15:00 on the 10th still keeps the midnight sale, and Au on the 12th keeps 23:59.
        // The sales at 23:59 on the 9th and at 00:00 on the 13th are dropped.
        var res = await _ventes.GetVentesAsync(new() { Du = new DateTime(2026, 4, 10, 15, 0, 0), Au = new DateTime(2026, 4, 12) });
        Assert.Equal(new[] { ventes[2].Id, ventes[1].Id }, res.Select(v => v.Id));
    }

    [Fact]
    public async Task Retour_partiel_puis_total_remet_le_stock_et_rembourse()
    {
        // Sells all 5 m of A2 for 500 + 19 % = 595, which empties the roll.
        var v = await _ventes.EnregistrerVenteAsync(Vente(null, _r2, 5), ModePaiementVente.Comptant, 0);
        var ligneId = v.Lignes.First().Id;

        // A partial return puts 2 m back on A2 and makes it Disponible again. The line stays
        // active, and the sale becomes PartiellementRetournee.
        await _ventes.RetournerLigneAsync(ligneId, 2, "Défaut");
        await using (var db = await _f.CreateDbContextAsync())
        {
            var l = await db.LignesVente.Include(x => x.Vente).Include(x => x.Rouleau).FirstAsync(x => x.Id == ligneId);
            Assert.Equal((2d, StatutLigneVente.Active, StatutVente.PartiellementRetournee), (l.QuantiteRetournee, l.Statut, l.Vente!.Statut));
            Assert.Equal((2d, StatutRouleau.Disponible), (l.Rouleau!.LongueurRestante, l.Rouleau.Statut));
        }

        // Returning the remaining 3 m closes the line and puts A2 back at 5 m. Each return writes
        // its own Retour row and stock movement.
        await _ventes.RetournerLigneAsync(ligneId, 3, null);
        await using (var db = await _f.CreateDbContextAsync())
        {
            var l = await db.LignesVente.Include(x => x.Rouleau).FirstAsync(x => x.Id == ligneId);
            Assert.Equal((StatutLigneVente.Retournee, 5d), (l.Statut, l.Rouleau!.LongueurRestante));
            Assert.Equal(2, db.Retours.Count());
            Assert.Equal(2, db.MouvementsStock.Count(m => m.Type == TypeMouvement.Retour));
            var rembourses = db.MouvementsCaisse.Where(m => m.Categorie == CategorieCaisse.RemboursementRetour && m.Sens == SensCaisse.Sortie)
                .OrderBy(m => m.Id).Select(m => m.Montant).ToArray();
            // Refunds are 2 × 100 × 1.19 = 238 and 3 × 100 × 1.19 = 357, which cancel the 595
            // taken, leaving the balance at 0.
            Assert.Equal(new[] { 238m, 357m }, rembourses);
        }
        Assert.Equal(0m, await _caisse.GetSoldeAsync());
    }

    [Fact]
    public async Task Journal_de_caisse_du_jour_et_mouvements_manuels()
    {
        await using (var db = await _f.CreateDbContextAsync())
        {
            // One second before today's midnight falls on yesterday, so it counts toward the
            // balance but not today's journal.
            db.MouvementsCaisse.Add(new MouvementCaisse { Date = DateTime.Today.AddSeconds(-1), Montant = 500, Libelle = "Hier" });
            await db.SaveChangesAsync();
        }
        // Labels are trimmed, and each direction gets its manual category.
        await _caisse.AjouterManuelAsync(SensCaisse.Entree, 50, " Fond ");
        await _caisse.AjouterManuelAsync(SensCaisse.Sortie, 20, "Café");

        var journal = await _caisse.GetJournalAsync(DateTime.Now);
        Assert.Equal(new[] { ("Fond", CategorieCaisse.ApportManuel), ("Café", CategorieCaisse.DepenseManuelle) },
            journal.Select(m => (m.Libelle, m.Categorie)));
        // The balance spans all days: 500 + 50 − 20 = 530.
        Assert.Equal(530m, await _caisse.GetSoldeAsync());
    }

    [Fact]
    public async Task Credit_paye_et_releve_du_client()
    {
        var v = await Credit();
        await using (var db = await _f.CreateDbContextAsync())
        {
            (await db.Ventes.FindAsync(v.Id))!.Echeance = DateTime.Today.AddDays(-1);
            await db.SaveChangesAsync();
        }
        var c = Assert.Single(await _creances.GetCreancesAsync());
        // The default credit sale is 476 with 100 paid, leaving 376; a due date of yesterday marks
        // it late.
        Assert.Equal((v.Id, "Amine", 100m, 376m, true), (c.VenteId, c.ClientNom, c.MontantPaye, c.Reste, c.EnRetard));

        // Paying exactly the 376 left removes the receivable and raises the cash balance to 100 +
        // 376 = 476.
        await _creances.EnregistrerPaiementAsync(v.Id, 376, "Solde");
        Assert.Empty(await _creances.GetCreancesAsync());
        Assert.Equal(476m, await _caisse.GetSoldeAsync());

        var releve = await _creances.GetReleveAsync(_client.Id);
        Assert.Equal(("Amine", 476m, 476m, 0m), (releve.Client.Nom, releve.TotalVentes, releve.TotalPaye, releve.TotalReste));
        Assert.Equal(v.Numero, Assert.Single(releve.Ventes).Numero);
        Assert.Equal(new[] { 100m, 376m }, releve.Paiements.Select(p => p.Montant));
    }

    [Fact]
    public async Task Retour_a_credit_reduit_d_abord_ce_que_le_client_doit()
    {
        var ligneId = (await Credit()).Lignes.First().Id;
        // Returning 3 m is worth 357, which first reduces the 376 owed to 19, so no cash leaves
        // and the balance stays at 100.
        await _ventes.RetournerLigneAsync(ligneId, 3, null);
        Assert.Equal((19m, 100m), (Assert.Single(await _creances.GetCreancesAsync()).Reste, await _caisse.GetSoldeAsync()));
        // Returning 1 m more is worth 119: 19 clears the debt and the other 100 is refunded,
        // bringing the balance to 0.
        await _ventes.RetournerLigneAsync(ligneId, 1, null);
        Assert.Equal((0m, 0m), ((await _creances.GetReleveAsync(_client.Id)).TotalReste, await _caisse.GetSoldeAsync()));
    }

    [Fact]
    public async Task Refus_de_vente_de_retour_de_caisse_et_de_paiement()
    {
        // A credit sale without a client is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _ventes.EnregistrerVenteAsync(Vente(null, _r1, 1), ModePaiementVente.Credit, 0));
        // A 200 deposit on a 119 sale is refused, as it exceeds the total.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Credit(1, 200));
        var v = await Credit();
        var ligneId = v.Lignes.First().Id;
        // Return quantities must be above 0 and at most the 4 m sold.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _ventes.RetournerLigneAsync(ligneId, 0, null));
        await Assert.ThrowsAsync<InvalidOperationException>(() => _ventes.RetournerLigneAsync(ligneId, 4.5, null));
        // Manual cash entries need a positive amount and a non-blank label.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _caisse.AjouterManuelAsync(SensCaisse.Entree, 0, "X"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => _caisse.AjouterManuelAsync(SensCaisse.Sortie, 10, " "));
        // Paying 377 when 376 is owed is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _creances.EnregistrerPaiementAsync(v.Id, 377, ""));
        // Only the one valid credit sale's deposit of 100 reached the cash balance.
        Assert.Equal(100m, await _caisse.GetSoldeAsync());
    }

    [Fact]
    public async Task Vendre_plus_que_le_rouleau_est_refuse_sans_rien_enregistrer()
    {
        var v = Vente(null, _r1, 3);
        // The first line fits A1, but the second asks 5.5 m of A2's 5 m, so the whole sale is
        // refused.
        v.Lignes.Add(new LigneVente { RouleauId = _r2.Id, QuantiteMetres = 5.5, PrixMetre = 100 });
        await Assert.ThrowsAsync<InvalidOperationException>(() => _ventes.EnregistrerVenteAsync(v, ModePaiementVente.Comptant, 0));

        await using var db = await _f.CreateDbContextAsync();
        // A1 keeps its 10 m, and no sale, stock movement or cash movement is saved, so the sale is
        // written all or nothing.
        Assert.Equal(10d, (await db.Rouleaux.FindAsync(_r1.Id))!.LongueurRestante);
        Assert.Equal(0, db.Ventes.Count() + db.MouvementsStock.Count() + db.MouvementsCaisse.Count());
    }
}
