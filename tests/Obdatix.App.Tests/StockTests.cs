/*
 * Exercises the stock services over a new SQLite database per test. ReceptionService records a
 * bale with its ranges, colours and rolls, StockService reads it back as a tree, search results
 * and detail sheets, and ReferenceService manages references. ReceptionnerAsync is the shared
 * fixture: one reference at 10 per metre and four rolls of 50, 30, 20 and 100 metres, 200 in all.
 * Tests then change rows directly through a context from the factory and check totals,
 * availability, deletion rules, bale codes and the deposit's cash movement.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

public class StockTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own database
    /// file.
    /// </summary>
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = TestDb.Creer();
    /// <summary>
    /// Each access builds a new service over the shared factory; the services open their own
    /// contexts.
    /// </summary>
    private StockService Stock => new(_fabrique);
    private ReceptionService Reception => new(_fabrique, new CouleurConnueService(_fabrique));

    /// <summary>
    /// Only the initial length is set; the reception test shows the remaining length is then filled
    /// in to match it.
    /// </summary>
    private static Rouleau R(string code, double metres) => new() { CodeRouleau = code, LongueurInitiale = metres };

    /// <summary>Une référence (10 DA/m) et une balle : gamme Unis (Noir : 2 rouleaux, Rouge : 1), gamme Fleurs (Bleu : 1).</summary>
    private async Task<Balle> ReceptionnerAsync(string codeRef = "VEL", decimal acompte = 0, decimal total = 0)
    {
        var reference = await new ReferenceService(_fabrique).AjouterReferenceAsync(new Reference { Code = codeRef, Nom = "Velours", PrixAchatMetreIndicatif = 10 });
        await using var db = await _fabrique.CreateDbContextAsync();
        // The supplier is saved first so that its generated Id can go on the bale.
        var f = new Fournisseur { Nom = "Tissus Oran" };
        db.Fournisseurs.Add(f);
        await db.SaveChangesAsync();
        // Roll codes are codeRef followed by 1 to 4, which later tests look up as VEL1 to VEL4.
        return await Reception.EnregistrerReceptionAsync(new Balle
        {
            CodeBalle = "ARR-2026-001", ReferenceId = reference.Id, FournisseurId = f.Id, Acompte = acompte, MontantTotalAchat = total,
            Gammes =
            {
                new Gamme { Nom = "Unis", Couleurs = { new Couleur { Nom = "Noir", Rouleaux = { R(codeRef + "1", 50), R(codeRef + "2", 30) } }, new Couleur { Nom = "Rouge", Rouleaux = { R(codeRef + "3", 20) } } } },
                new Gamme { Nom = "Fleurs", Couleurs = { new Couleur { Nom = "Bleu", Rouleaux = { R(codeRef + "4", 100) } } } },
            },
        });
    }

    [Fact]
    public async Task Une_reception_se_lit_dans_l_arbre_jusqu_aux_rouleaux()
    {
        await ReceptionnerAsync();
        var reference = Assert.Single(await Stock.GetReferencesAsync());
        // 50 + 30 + 20 + 100 = 200 metres over 4 rolls, valued at 200 × 10 = 2000 using the
        // indicative purchase price.
        Assert.Equal((200.0, 4, 2000m, true), (reference.MetresRestants, reference.NbRouleaux, reference.Valeur, reference.ADesEnfants));
        var balle = Assert.Single(await Stock.GetBallesAsync(reference.Id));
        var unis = (await Stock.GetGammesAsync(balle.Id)).Single(g => g.Libelle == "Unis");
        // Unis holds Noir's 80 metres plus Rouge's 20, which makes 100.
        Assert.Equal(100, unis.MetresRestants);
        var noir = (await Stock.GetCouleursAsync(unis.Id)).Single(c => c.Libelle == "Noir");
        var rouleaux = await Stock.GetRouleauxAsync(noir.Id);
        Assert.Equal(["VEL1", "VEL2"], rouleaux.Select(r => r.Code).Order());
        Assert.All(rouleaux, r => Assert.False(r.ADesEnfants));
        // Each colour name received is recorded as a known colour, and the names come back sorted.
        Assert.Equal(["Bleu", "Noir", "Rouge"], await new CouleurConnueService(_fabrique).GetNomsAsync());
        await using var db = await _fabrique.CreateDbContextAsync();
        // Each of the four rolls gets one Entree stock movement.
        Assert.Equal(4, db.MouvementsStock.Count(m => m.Type == TypeMouvement.Entree && m.RouleauId != null));
        Assert.All(db.Rouleaux, r => Assert.Equal((r.LongueurInitiale, StatutRouleau.Disponible), (r.LongueurRestante, r.Statut)));
        // The colour sheet shows Noir's 50 + 30 metres, formatted with a comma decimal separator.
        Assert.Contains(new ViewModels.LigneFiche("Mètres restants", "80,00"), (await Stock.GetFicheAsync(TypeNoeud.Couleur, noir.Id)).Lignes);
    }

    [Fact]
    public async Task La_recherche_trouve_tout_niveau_sans_casse()
    {
        await ReceptionnerAsync();
        // "vel" matches the reference code VEL and all four roll codes regardless of case. The
        // reference comes first, and each roll hit carries that reference's Id.
        var trouves = await Stock.RechercherAsync("vel");
        Assert.Equal([TypeNoeud.Reference, TypeNoeud.Rouleau, TypeNoeud.Rouleau, TypeNoeud.Rouleau, TypeNoeud.Rouleau], trouves.Select(t => t.Type));
        Assert.All(trouves.Skip(1), t => Assert.Equal(trouves[0].Id, t.ReferenceId));
        // FLEUR matches only the Fleurs range, which is tagged with its reference.
        var fleurs = Assert.Single(await Stock.RechercherAsync("FLEUR"));
        Assert.Equal((TypeNoeud.Gamme, trouves[0].Id), (fleurs.Type, fleurs.ReferenceId));
        // A search of only whitespace returns nothing.
        Assert.Empty(await Stock.RechercherAsync("  "));
    }

    [Fact]
    public async Task La_fiche_d_une_reference_donne_gammes_arrivages_et_ventes()
    {
        var balle = await ReceptionnerAsync(acompte: 300, total: 1200);
        await using (var db = await _fabrique.CreateDbContextAsync())
        {
            var rouleau = db.Rouleaux.Single(r => r.CodeRouleau == "VEL4");
            // Cutting VEL4 from 100 to 60 metres brings the stock down to 160 metres and its value
            // to 1600.
            rouleau.LongueurRestante = 60;
            // One sale two days ago is made by roll, with 2 of its 12 metres returned. Another
            // sale, 40 days ago, is made by reference alone.
            db.Ventes.Add(new Vente { Date = DateTime.Now.AddDays(-2), Lignes = { new LigneVente { RouleauId = rouleau.Id, QuantiteMetres = 12, QuantiteRetournee = 2 } } });
            db.Ventes.Add(new Vente { Date = DateTime.Now.AddDays(-40), Lignes = { new LigneVente { ReferenceId = balle.ReferenceId, QuantiteMetres = 5 } } });
            await db.SaveChangesAsync();
        }
        var fiche = await Stock.GetFicheReferenceDetailAsync(balle.ReferenceId);
        // Unis holds 100 of the 160 remaining metres, a share of 0.625.
        Assert.Equal(("Unis", 0.625, "#1E1E22"), (fiche.Gammes[0].Nom, fiche.Gammes[0].Part, fiche.Gammes[0].CouleurHex));
        Assert.Equal((160.0, 4, 1600m), (fiche.StockRestant, fiche.Rouleaux, fiche.ValeurTotale));
        // The bale's deposit of 300 against a total of 1200 gives 0.25 paid.
        Assert.Equal(0.25, Assert.Single(fiche.Arrivages).PctRegle);
        // Only the recent sale falls in the last 30 days, counting 12 − 2 = 10 metres. A DeltaPct
        // of 100 fits 10 against the 5 metres sold 40 days ago, since (10 − 5) / 5 = 100 %.
        Assert.Equal((10.0, 100.0), (fiche.Ventes30j, fiche.DeltaPct));
        Assert.Equal(1, fiche.SparkRatios[^1]);
        // Only the four reception entries appear, because sales added straight through the context
        // create no stock movements.
        Assert.Equal(4, fiche.Mouvements.Count);
    }

    [Fact]
    public async Task La_fenetre_de_lot_liste_les_rouleaux_disponibles_avec_des_metres()
    {
        var balle = await ReceptionnerAsync();
        await using (var db = await _fabrique.CreateDbContextAsync())
        {
            // ExecuteUpdateAsync writes straight to the table. VEL1 is left at 0 metres and VEL2
            // is marked reserved, so both are excluded, which leaves VEL3 and VEL4.
            await db.Rouleaux.Where(r => r.CodeRouleau == "VEL1").ExecuteUpdateAsync(s => s.SetProperty(r => r.LongueurRestante, 0));
            await db.Rouleaux.Where(r => r.CodeRouleau == "VEL2").ExecuteUpdateAsync(s => s.SetProperty(r => r.Statut, StatutRouleau.Reserve));
        }
        var dispo = await Stock.GetRouleauxDisponiblesParReferenceAsync(balle.ReferenceId);
        Assert.Equal(["VEL3 Rouge 20", "VEL4 Bleu 100"], dispo.Select(r => $"{r.CodeRouleau} {r.CouleurNom} {r.Longueur}").Order());
    }

    [Fact]
    public async Task Une_reference_est_ajoutee_modifiee_puis_supprimee()
    {
        var service = new ReferenceService(_fabrique);
        var reference = await service.AjouterReferenceAsync(new Reference { Code = "LIN", Nom = "Lin" });
        reference.Nom = "Lin lavé";
        await service.MettreAJourReferenceAsync(reference);
        Assert.Equal("Lin lavé", Assert.Single(await service.GetReferencesResumeAsync()).Nom);
        // Deletion returns true for an unused reference, after which a lookup gives null.
        Assert.True(await service.SupprimerReferenceAsync(reference.Id));
        Assert.Null(await service.GetReferenceAsync(reference.Id));
    }

    [Fact]
    public async Task Un_code_en_double_est_refuse_sauf_le_sien()
    {
        var service = new ReferenceService(_fabrique);
        var reference = await service.AjouterReferenceAsync(new Reference { Code = "SAT", Nom = "Satin" });
        // The check trims and ignores case, so " sat " matches SAT.
        Assert.True(await service.CodeExisteAsync(" sat "));
        // Passing the reference's own Id excludes it, so saving an edit does not clash with its
        // own code.
        Assert.False(await service.CodeExisteAsync("SAT", reference.Id));
    }

    [Fact]
    public async Task Une_reference_utilisee_n_est_pas_supprimee()
    {
        var balle = await ReceptionnerAsync();
        var service = new ReferenceService(_fabrique);
        var vendue = await service.AjouterReferenceAsync(new Reference { Code = "COT", Nom = "Coton" });
        await using (var db = await _fabrique.CreateDbContextAsync())
        {
            db.Ventes.Add(new Vente { Lignes = { new LigneVente { ReferenceId = vendue.Id, QuantiteMetres = 1 } } });
            await db.SaveChangesAsync();
        }
        // A reference with a bale and a reference used on a sale line both refuse deletion, so
        // both remain.
        Assert.False(await service.SupprimerReferenceAsync(balle.ReferenceId));
        Assert.False(await service.SupprimerReferenceAsync(vendue.Id));
        Assert.Equal(2, (await service.GetReferencesAsync()).Count);
    }

    [Fact]
    public async Task Les_rouleaux_retires_sont_laisses_de_cote()
    {
        var balle = await ReceptionnerAsync();
        await using (var db = await _fabrique.CreateDbContextAsync())
            await db.Rouleaux.Where(r => r.CodeRouleau == "VEL4").ExecuteUpdateAsync(s => s.SetProperty(r => r.Statut, StatutRouleau.Retire));
        var reference = Assert.Single(await Stock.GetReferencesAsync());
        Assert.Equal((100.0, 3), (reference.MetresRestants, reference.NbRouleaux));
        Assert.Equal(1000m, await Stock.GetValeurStockTotaleAsync());
        Assert.DoesNotContain(await Stock.RechercherAsync("VEL4"), l => l.Type == TypeNoeud.Rouleau);
    }

    [Fact]
    public async Task Le_code_de_balle_suivant_suit_le_plus_haut_de_l_annee()
    {
        // With no bale yet, the year starts at 001. Once the stored code reads 014 the next is
        // 015, and a different year restarts at 001 with a three-digit counter.
        Assert.Equal("ARR-2026-001", await Reception.ProchainCodeArrivageAsync(2026));
        await ReceptionnerAsync();
        await using (var db = await _fabrique.CreateDbContextAsync())
            await db.Balles.ExecuteUpdateAsync(s => s.SetProperty(b => b.CodeBalle, "ARR-2026-014"));
        Assert.Equal("ARR-2026-015", await Reception.ProchainCodeArrivageAsync(2026));
        Assert.Equal("ARR-2027-001", await Reception.ProchainCodeArrivageAsync(2027));
    }

    [Fact]
    public async Task L_acompte_sort_de_la_caisse_et_un_code_de_rouleau_connu_est_refuse()
    {
        var balle = await ReceptionnerAsync(acompte: 300, total: 1200);
        await using (var db = await _fabrique.CreateDbContextAsync())
        {
            // The 300 deposit is booked as a single cash outflow of category PaiementFournisseur,
            // linked to the bale.
            var sortie = Assert.Single(db.MouvementsCaisse);
            Assert.Equal((SensCaisse.Sortie, CategorieCaisse.PaiementFournisseur, 300m, balle.Id), (sortie.Sens, sortie.Categorie, sortie.Montant, sortie.BalleId));
        }
        // A second bale that reuses roll code VEL1 is rejected with InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Reception.EnregistrerReceptionAsync(new Balle
        {
            CodeBalle = "ARR-2026-002", ReferenceId = balle.ReferenceId, FournisseurId = balle.FournisseurId,
            Gammes = { new Gamme { Nom = "Unis", Couleurs = { new Couleur { Nom = "Noir", Rouleaux = { R("VEL1", 10) } } } } },
        }));
    }
}
