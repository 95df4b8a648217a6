/*
 * Service-level tests on a fresh database for each case. They cover supplier debt paid across
 * instalments, salary payments and the monthly summary, and the figures for a period summary. They
 * also cover the dashboard, the first-steps checklist, the reset that keeps master records, and
 * backup export and restore. The helpers build a bale and sales with a cost snapshot of 60 per
 * metre, so margins and stock values can be worked out by hand.
 */
using System.IO.Compression;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

public class FinanceTests
{
    /// <summary>Une balle de R1 (achat 60/m) : 8 m restants, plus un rouleau retiré.</summary>
    private static async Task<Balle> BalleAsync(IDbContextFactory<ObdatixDbContext> f, decimal total, decimal acompte,
        DateTime reception, params (DateTime Date, decimal Montant)[] echeances)
    {
        await using var db = await f.CreateDbContextAsync();
        // Reuses an existing reference, so a second bale does not add another. A new reference
        // costs 60/m and alerts below 20 m.
        var reference = await db.References.FirstOrDefaultAsync()
            ?? new Reference { Code = "R1", Nom = "Lin", PrixAchatMetreIndicatif = 60, SeuilAlerteMetres = 20 };
        // X1 has 8 of its 10 m left and X2 is withdrawn, so stock value is 8 × 60 = 480 and X2 is
        // left out.
        var balle = new Balle
        {
            CodeBalle = "B1", Reference = reference, Fournisseur = new Fournisseur { Nom = "Tex" },
            DateReception = reception, MontantTotalAchat = total, Acompte = acompte,
            Echeances = echeances.Select(e => new EcheancePaiement { DateEcheance = e.Date, MontantPrevu = e.Montant }).ToList(),
            Gammes = [new Gamme { Nom = "G", Couleurs = [new Couleur { Nom = "Rouge", SeuilAlerteMetres = 10,
                Rouleaux = [new Rouleau { CodeRouleau = "X1", LongueurInitiale = 10, LongueurRestante = 8 },
                    new Rouleau { CodeRouleau = "X2", LongueurInitiale = 5, LongueurRestante = 5, Statut = StatutRouleau.Retire }] }] }],
        };
        db.Balles.Add(balle);
        await db.SaveChangesAsync();
        return balle;
    }

    /// <summary>
    /// Sells ht/100 metres at 100/m. For example, ht 1000 gives 10 m, 190 VAT and 1190 TTC. retour
    /// is the number of metres returned, and the ticks make each number unique per date.
    /// </summary>
    private static Vente Vente(DateTime date, decimal ht, double retour = 0) => new()
    {
        Numero = "V" + date.Ticks, Date = date, TauxTva = 19, MontantHT = ht, MontantTva = ht * 0.19m, MontantTTC = ht * 1.19m,
        Lignes = [new LigneVente { QuantiteMetres = (double)(ht / 100), PrixMetre = 100, PrixAchatIndicatifSnapshot = 60,
            MontantLigne = ht, QuantiteRetournee = retour }],
    };

    [Fact]
    public async Task Une_dette_en_retard_est_payee_en_soldant_les_echeances_dans_l_ordre()
    {
        var f = TestDb.Creer();
        var j = DateTime.Today;
        // Total 1000 with a 200 deposit. The 300 instalment was due yesterday, so the debt is
        // overdue.
        var balle = await BalleAsync(f, 1000, 200, j, (j.AddDays(30), 500), (j.AddDays(-1), 300));
        var service = new DetteService(f);
        Assert.True(Assert.Single(await service.GetDettesAsync()).EnRetard);

        // The 400 clears the earlier 300 instalment first, then puts 100 toward the 500 one.
        await service.EnregistrerPaiementAsync(balle.Id, 400, "chèque");

        var dette = Assert.Single(await service.GetDettesAsync());
        // Paid 200 + 400 = 600, leaving 400.
        Assert.Equal((600m, 400m, "Tex"), (dette.MontantPaye, dette.Reste, dette.FournisseurNom));
        // The next instalment is the 500 one with 400 left on it, and it is no longer overdue.
        Assert.Equal((j.AddDays(30), 400m, false), (dette.ProchaineEcheance, dette.ProchaineEcheanceMontant, dette.EnRetard));
        await using var db = await f.CreateDbContextAsync();
        var premiere = await db.Echeances.SingleAsync(e => e.MontantPrevu == 300);
        Assert.True(premiere.EstPaye && premiere.DatePaiement is not null);
        var mvt = await db.MouvementsCaisse.SingleAsync();
        Assert.Equal((SensCaisse.Sortie, CategorieCaisse.PaiementFournisseur, 400m, balle.Id),
            (mvt.Sens, mvt.Categorie, mvt.Montant, mvt.BalleId));

        // 400.01 is above the 400 owed and 0 is refused. Exactly 400 clears the debt, which then
        // drops from the list.
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.EnregistrerPaiementAsync(balle.Id, 400.01m, ""));
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.EnregistrerPaiementAsync(balle.Id, 0, ""));
        await service.EnregistrerPaiementAsync(balle.Id, 400, "");
        Assert.Empty(await service.GetDettesAsync());
    }

    [Fact]
    public async Task Un_versement_de_salaire_sort_de_la_caisse_et_compte_sur_son_mois()
    {
        var f = TestDb.Creer();
        var service = new SalaireService(f);
        // The name is trimmed to "Ali".
        await service.AjouterEmployeAsync(" Ali ", 30000);
        var id = Assert.Single(await service.GetResumeMoisAsync(2026, 3)).EmployeId;

        await service.EnregistrerVersementAsync(id, TypePaiementSalaire.Avance, 10000, 2026, 3, null);
        // This payment is booked to April, so March only sees the 10000 advance.
        await service.EnregistrerVersementAsync(id, TypePaiementSalaire.Salaire, 5000, 2026, 4, null);

        var mars = Assert.Single(await service.GetResumeMoisAsync(2026, 3));
        // 30000 − 10000 = 20000 left for March.
        Assert.Equal(("Ali", 10000m, 20000m, true), (mars.Nom, mars.TotalPayeMois, mars.RestePayer, mars.Actif));
        await service.ModifierSalaireAsync(id, 8000);
        await service.DefinirActifAsync(id, false);
        mars = Assert.Single(await service.GetResumeMoisAsync(2026, 3));
        // Lowering the salary to 8000, below the 10000 paid, makes the remainder 0 rather than
        // negative. The inactive employee is still listed.
        Assert.Equal((0m, 8000m, false), (mars.RestePayer, mars.SalaireMensuel, mars.Actif));
        await using var db = await f.CreateDbContextAsync();
        // Both payments are cash outflows of category Salaire linked to the employee.
        Assert.All(await db.MouvementsCaisse.ToListAsync(),
            m => Assert.Equal((SensCaisse.Sortie, CategorieCaisse.Salaire, (int?)id), (m.Sens, m.Categorie, m.EmployeId)));
    }

    [Fact]
    public async Task Les_salaires_refusent_un_nom_vide_un_salaire_negatif_et_un_versement_nul()
    {
        var service = new SalaireService(TestDb.Creer());
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.AjouterEmployeAsync(" ", 100));
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.AjouterEmployeAsync("Ali", -1));
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            service.EnregistrerVersementAsync(1, TypePaiementSalaire.Salaire, 0, 2026, 1, null));
    }

    [Fact]
    public async Task Le_bilan_d_un_mois_connu()
    {
        var f = TestDb.Creer();
        // Received on March 2 for 2000 with no deposit, which gives 2000 in purchases and 2000 in
        // debt.
        await BalleAsync(f, 2000, 0, new DateTime(2026, 3, 2));
        await using (var db = await f.CreateDbContextAsync())
        {
            // The 31 March sale at 18:00 has 2 m returned. The 1 April sale falls outside the
            // month.
            db.Ventes.AddRange(Vente(new DateTime(2026, 3, 31, 18, 0, 0), 1000, retour: 2), Vente(new DateTime(2026, 4, 1), 500));
            db.MouvementsCaisse.AddRange(
                new MouvementCaisse { Date = new DateTime(2026, 3, 5), Sens = SensCaisse.Entree, Montant = 300, Categorie = CategorieCaisse.EncaissementVente },
                new MouvementCaisse { Date = new DateTime(2026, 3, 6), Sens = SensCaisse.Sortie, Montant = 200, Categorie = CategorieCaisse.Salaire },
                new MouvementCaisse { Date = new DateTime(2026, 4, 6), Sens = SensCaisse.Sortie, Montant = 99, Categorie = CategorieCaisse.Salaire });
            await db.SaveChangesAsync();
        }

        var b = await new BilanService(f).CalculerAsync(PeriodeBilan.Mois, new DateTime(2026, 3, 15));

        // The 18:00 sale on the 31st counts, so the end bound covers the whole last day.
        Assert.Equal((new DateTime(2026, 3, 1), new DateTime(2026, 3, 31), 1), (b.Debut, b.Fin, b.NbVentes));
        // Of 10 m, 8 m are kept: 800 HT, 152 VAT and 952 TTC.
        Assert.Equal((800m, 152m, 952m), (b.VentesHT, b.VentesTva, b.VentesTTC));
        // Cost is 8 m × 60 = 480, so the margin is 800 − 480 = 320.
        Assert.Equal((480m, 320m), (b.CoutAchat, b.MargeBrute));
        // The 99 outflow on April 6 is excluded.
        Assert.Equal((300m, 200m, 200m, 2000m), (b.EntreesCaisse, b.SortiesCaisse, b.SalairesPayes, b.AchatsBalles));
        Assert.Equal(300m, b.EntreesParCategorie[CategorieCaisse.EncaissementVente]);
        // Créances 1190 + 595 ; stock 8 m x 60.
        Assert.Equal((1785m, 2000m, 480m), (b.CreancesEnCours, b.DettesEnCours, b.ValeurStock));
    }

    [Fact]
    public async Task La_semaine_va_du_lundi_au_dimanche_et_l_annee_du_1er_janvier_au_31_decembre()
    {
        var service = new BilanService(TestDb.Creer());
        // Sunday at 23:00 still belongs to the week that began Monday the 9th.
        var dimanche = await service.CalculerAsync(PeriodeBilan.Semaine, new DateTime(2026, 3, 15, 23, 0, 0));
        var annee = await service.CalculerAsync(PeriodeBilan.Annee, new DateTime(2026, 3, 16));
        Assert.Equal((new DateTime(2026, 3, 9), new DateTime(2026, 3, 15)), (dimanche.Debut, dimanche.Fin));
        Assert.Equal((new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)), (annee.Debut, annee.Fin));
    }

    [Fact]
    public async Task Le_tableau_de_bord()
    {
        var f = TestDb.Creer();
        var j = DateTime.Today;
        // Instalments fall due 2 days ago, in 7 days and in 8 days. Only the first two show on the
        // dashboard.
        await BalleAsync(f, 1000, 0, j, (j.AddDays(-2), 100), (j.AddDays(7), 200), (j.AddDays(8), 300));
        await using (var db = await f.CreateDbContextAsync())
        {
            db.ParametresSociete.Add(new ParametresSociete { Nom = "Boutique", ObjectifCaMensuel = 10000 });
            // Today's sale is 1190 TTC and the one 3 days ago is 595 TTC.
            db.Ventes.AddRange(Vente(j.AddHours(10), 1000), Vente(j.AddDays(-3), 500));
            // The cash balance is 1190 − 190 = 1000.
            db.MouvementsCaisse.AddRange(new MouvementCaisse { Sens = SensCaisse.Entree, Montant = 1190 },
                new MouvementCaisse { Sens = SensCaisse.Sortie, Montant = 190 });
            await db.SaveChangesAsync();
        }

        var d = await new DashboardService(f).ChargerAsync();

        // The sale from 3 days ago counts toward the month only if it falls in the current month.
        var mois = 1190m + (j.AddDays(-3).Month == j.Month ? 595 : 0);
        // The percentage is month sales / 10000 × 100, which equals month sales / 100.
        Assert.Equal((1190m, mois, 10000m, (double)mois / 100), (d.VentesJour, d.VentesMois, d.ObjectifMois, d.PourcentageObjectif));
        // With no payments, receivables are 1190 + 595 = 1785. The 1000 debt had no deposit.
        Assert.Equal((1000m, 1785m, 1000m, 480m), (d.SoldeCaisse, d.CreancesEnCours, d.DettesEnCours, d.ValeurStock));
        // The 8 m left is below both the reference threshold of 20 and the colour threshold of 10,
        // so both raise an alert.
        Assert.Equal([TypeNoeud.Reference, TypeNoeud.Couleur], d.AlertesStock.Select(a => a.Type));
        Assert.Equal([(100m, true), (200m, false)], d.Echeances.Select(e => (e.Reste, e.EnRetard)));
        // Seven days ending today, oldest first, with 0 on days without sales.
        Assert.Equal(Enumerable.Range(-6, 7).Select(i => (j.AddDays(i), i == 0 ? 1190m : i == -3 ? 595m : 0)),
            d.Ventes7Jours.Select(v => (v.Jour, v.Montant)));
    }

    [Fact]
    public async Task La_liste_des_premiers_pas()
    {
        // The checklist flags live in shared settings, so they are saved and restored in finally.
        var reglages = UiSettingsStore.Courant;
        var (caisse, masquee) = (reglages.CaisseConsultee, reglages.ChecklistMasquee);
        try
        {
            reglages.CaisseConsultee = false;
            var f = TestDb.Creer();
            await using (var db = await f.CreateDbContextAsync())
            {
                db.ParametresSociete.Add(new ParametresSociete { Nom = "Boutique" });
                db.References.Add(new Reference { Code = "R", Nom = "R" });
                await db.SaveChangesAsync();
            }
            var service = new PremiersPasService(f);
            service.MarquerCaisseConsultee();
            service.Masquer();

            var etat = await service.EvaluerAsync();
            Assert.Equal(Enum.GetValues<CibleChecklist>(), etat.Etapes.Select(e => e.Cible));
            // One flag per CibleChecklist value, in enum order.
            Assert.Equal([true, true, false, false, true], etat.Etapes.Select(e => e.Fait));
            Assert.False(etat.ToutFait);
            Assert.True(service.EstMasquee && reglages.CaisseConsultee);
        }
        finally
        {
            (reglages.CaisseConsultee, reglages.ChecklistMasquee) = (caisse, masquee);
            // Writes the restored values back to storage.
            UiSettingsStore.Enregistrer();
        }
    }

    [Fact]
    public async Task La_remise_a_zero_efface_les_operations_et_garde_les_fiches()
    {
        var f = TestDb.Creer();
        var balle = await BalleAsync(f, 1000, 0, DateTime.Today, (DateTime.Today, 1000));
        await using (var db = await f.CreateDbContextAsync())
        {
            var rouleau = await db.Rouleaux.FirstAsync();
            var vente = Vente(DateTime.Today, 100);
            vente.Client = new Client { Nom = "C" };
            vente.Lignes.First().Rouleau = rouleau;
            vente.Lignes.First().Retours.Add(new Retour { QuantiteMetres = 1 });
            vente.Paiements.Add(new PaiementVente { Montant = 10 });
            // Adds one row of each operation type, linked through the roll, the bale and an
            // employee.
            db.AddRange(vente, new MouvementStock { Rouleau = rouleau }, new MouvementCaisse(),
                new PaiementBalle { BalleId = balle.Id }, new PaiementSalaire { Employe = new Employe { Nom = "Ali" } });
            await db.SaveChangesAsync();
        }

        await new RemiseAZeroService(f).ReinitialiserAsync();

        await using var apres = await f.CreateDbContextAsync();
        // Sales, returns, bales, rolls, instalments, cash and stock movements, and salary payments
        // are all cleared.
        Assert.False(await apres.Ventes.AnyAsync() || await apres.Retours.AnyAsync() || await apres.Balles.AnyAsync()
            || await apres.Rouleaux.AnyAsync() || await apres.Echeances.AnyAsync() || await apres.MouvementsCaisse.AnyAsync()
            || await apres.MouvementsStock.AnyAsync() || await apres.PaiementsSalaire.AnyAsync());
        // References, clients, suppliers and employees remain.
        Assert.True(await apres.References.AnyAsync() && await apres.Clients.AnyAsync()
            && await apres.Fournisseurs.AnyAsync() && await apres.Employes.AnyAsync());
    }

    [Fact]
    public async Task Une_sauvegarde_exportee_puis_restauree_au_prochain_demarrage()
    {
        var f = TestDb.Creer();
        await new SalaireService(f).AjouterEmployeAsync("Sauvé", 100);
        // A file in the photos directory checks that photos are part of the backup.
        var photo = Path.Combine(ObdatixPaths.PhotosDirectory, "sauvegarde-test.jpg");
        File.WriteAllText(photo, "photo");
        var zip = Path.Combine(Path.GetTempPath(), $"obdatix-{Guid.NewGuid():N}.zip");
        var service = new SauvegardeService(f);

        await service.ExporterAsync(zip);
        // Deleting the photo before the restore proves the restore brings it back.
        File.Delete(photo);
        // PreparerRestauration only stages the archive. AppliquerRestaurationEnAttente applies it
        // at the next start and removes the pending file.
        service.PreparerRestauration(zip);
        ObdatixPaths.AppliquerRestaurationEnAttente();

        Assert.False(File.Exists(ObdatixPaths.CheminRestauration));
        Assert.Equal("photo", File.ReadAllText(photo));
        // Opens the restored database file with a new factory instead of the test factory f.
        var restauree = new PooledDbContextFactory<ObdatixDbContext>(ObdatixDbContext.Options(ObdatixPaths.CheminBase));
        await using var db = await restauree.CreateDbContextAsync();
        Assert.Equal("Sauvé", (await db.Employes.SingleAsync()).Nom);
    }

    [Fact]
    public void Une_restauration_refuse_un_fichier_sans_base()
    {
        var sansBase = Path.Combine(Path.GetTempPath(), $"obdatix-{Guid.NewGuid():N}.zip");
        // The archive holds only an unrelated entry, and the temp file below is not a zip at all.
        // Both are rejected.
        using (var zip = ZipFile.Open(sansBase, ZipArchiveMode.Create)) zip.CreateEntry("autre.txt");
        var pasUnZip = Path.GetTempFileName();
        var service = new SauvegardeService(TestDb.Creer());
        Assert.Throws<InvalidOperationException>(() => service.PreparerRestauration(sansBase));
        Assert.Throws<InvalidOperationException>(() => service.PreparerRestauration(pasUnZip));
    }
}
