/*
 * Checks ClientService and FournisseurService. Both lists come back sorted by name, and edits made
 * through the update methods persist. Each client carries the credit still owed on its sales, and
 * each supplier the debt still owed on its bales. The sales and bales are written straight into
 * the database, so only the read side computes these balances.
 */
using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

/// <summary>Clients et fournisseurs : listes par nom, crédit et dette en cours.</summary>
public class TiersTests
{
    [Fact]
    public async Task Clients_par_nom_avec_leur_credit_en_cours()
    {
        var fabrique = TestDb.Creer();
        var service = new ClientService(fabrique);
        // The returned entity is edited and passed back to the update method, which the later read
        // confirms was stored.
        var karim = await service.AjouterClientAsync(new Client { Nom = "Karim" });
        await service.AjouterClientAsync(new Client { Nom = "Amina" });
        karim.Telephone = "0550";
        await service.MettreAJourClientAsync(karim);
        await using (var db = await fabrique.CreateDbContextAsync())
        {
            // Karim owes 1000 − (300 + 200) on the first sale plus 250 unpaid on the second, which
            // makes 750. Amina has no sales, so she owes 0.
            db.Ventes.Add(new Vente { Numero = "1", ClientId = karim.Id, MontantTTC = 1000m,
                Paiements = { new PaiementVente { Montant = 300m }, new PaiementVente { Montant = 200m } } });
            db.Ventes.Add(new Vente { Numero = "2", ClientId = karim.Id, MontantTTC = 250m });
            await db.SaveChangesAsync();
        }

        var clients = await service.GetClientsAsync();
        Assert.Equal(["Amina", "Karim"], clients.Select(c => c.Nom));
        Assert.Equal((0m, 750m), (clients[0].CreditEnCours, clients[1].CreditEnCours));
        Assert.Equal("0550", clients[1].Telephone);
    }

    [Fact]
    public async Task Fournisseurs_par_nom_avec_leur_dette_en_cours()
    {
        var fabrique = TestDb.Creer();
        var service = new FournisseurService(fabrique);
        var textil = await service.AjouterFournisseurAsync(new Fournisseur { Nom = "Textil" });
        await service.AjouterFournisseurAsync(new Fournisseur { Nom = "Atlas" });
        textil.Contact = "Hamid";
        await service.MettreAJourFournisseurAsync(textil);
        await using (var db = await fabrique.CreateDbContextAsync())
        {
            // Both bales share one Reference instance, so saving inserts it only once.
            var reference = new Reference { Code = "R1", Nom = "Lin" };
            // Textil's debt is 1000 − 300 deposit − 200 payment = 500 on B1, plus 400 unpaid on
            // B2, which makes 900. Atlas owes 0.
            db.Balles.Add(new Balle { CodeBalle = "B1", Reference = reference, FournisseurId = textil.Id,
                MontantTotalAchat = 1000m, Acompte = 300m, Paiements = { new PaiementBalle { Montant = 200m } } });
            db.Balles.Add(new Balle { CodeBalle = "B2", Reference = reference, FournisseurId = textil.Id,
                MontantTotalAchat = 400m });
            await db.SaveChangesAsync();
        }

        var fournisseurs = await service.GetFournisseursAsync();
        Assert.Equal(["Atlas", "Textil"], fournisseurs.Select(f => f.Nom));
        Assert.Equal((0m, 900m), (fournisseurs[0].DetteEnCours, fournisseurs[1].DetteEnCours));
        Assert.Equal("Hamid", fournisseurs[1].Contact);
    }
}
