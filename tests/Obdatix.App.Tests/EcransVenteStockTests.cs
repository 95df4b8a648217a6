/*
 * Runs the reception and sale view models end to end against a test database, using a hand-written
 * dialog double. Lot supplies the rows the batch picker returns. Document and Reception capture
 * what the screens pass on, and every other dialog throws, so an unexpected dialog fails the test.
 * The constructor seeds one reference, one client, one supplier and settings with 19% VAT.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Tests;

public class EcransVenteStockTests
{
    /// <summary>Le lot rend les lignes prévues ; les documents proposés sont gardés.</summary>
    private sealed class Dialogues : IDialogService
    {
        /// <summary>
        /// One shared exception instance, thrown by every dialog these tests must not open.
        /// </summary>
        private static readonly Exception Non = new NotSupportedException();
        public List<LigneVenteVM> Lot = [];
        public Vente? Document;
        public Balle? Reception;
        public Task<List<LigneVenteVM>> OuvrirVenteLotAsync(IReadOnlyCollection<int> exclus, int? reference) => Task.FromResult(Lot);
        /// <summary>
        /// The assignment inside FromResult records the sale and also completes the task.
        /// </summary>
        public Task AfficherDocumentAsync(Vente vente) => Task.FromResult(Document = vente);
        public void ProposerDocumentReception(Balle balle) => Reception = balle;
        public Task<bool> OuvrirReceptionBalleAsync() => throw Non;
        public Task<bool> OuvrirNoteArrivageAsync(int id) => throw Non;
        public bool OuvrirNouvelleReference() => throw Non;
        public Task<bool> OuvrirModifierReferenceAsync(int id) => throw Non;
        public Task<bool> OuvrirVenteDetailAsync(int id) => throw Non;
        public Task<bool> OuvrirOnboardingAsync() => throw Non;
        public bool OuvrirActivation() => throw Non;
        public void OuvrirAPropos() => throw Non;
        public void OuvrirRemerciement() => throw Non;
        public bool OuvrirConfirmationReinitialisation() => throw Non;
    }

    /// <summary>
    /// A new instance per test gives each test its own database.
    /// </summary>
    private readonly IDbContextFactory<ObdatixDbContext> _f = TestDb.Creer();
    private readonly Dialogues _dialogues = new();
    private readonly Reference _ref = new() { Code = "R1", Nom = "Lin" };

    /// <summary>
    /// SaveChanges fills _ref.Id, which the sale test later uses for filtering.
    /// </summary>
    public EcransVenteStockTests()
    {
        using var db = _f.CreateDbContext();
        db.AddRange(_ref, new Client { Nom = "Amine" }, new Fournisseur { Nom = "F" }, new ParametresSociete { TauxTvaParDefaut = 19 });
        db.SaveChanges();
    }

    [Fact]
    public async Task Reception_remplit_la_grille_et_veut_des_echeances_egales_au_reste()
    {
        var couleurs = new CouleurConnueService(_f);
        // A remembered colour is offered as a chip on the screen.
        await couleurs.MemoriserAsync(["Noir"]);
        var vm = new ReceptionBalleViewModel(new StockService(_f), new FournisseurService(_f), couleurs, new ReceptionService(_f, couleurs), _dialogues);
        await vm.ChargerAsync();
        // The first reception code of the year ends in "001".
        Assert.Equal($"ARR-{DateTime.Today.Year}-001", vm.CodeBalle);
        vm.Chips[0].EstCochee = true;
        vm.BasculerChipCommand.Execute(vm.Chips[0]);
        (vm.Gamme, vm.Quantites[0].Nombre, vm.Quantites[0].Longueur) = ("Unis", 2, 50);
        // Fills two 50 m rows for range "Unis" in the chosen colour "Noir".
        vm.RemplirGrilleCommand.Execute(null);
        vm.Lignes[0].CodeRouleau = "A1";
        // Passing true copies the row, code included, right after the source row. Passing null
        // appends a blank row at the end, which gives A1, A1, "", "".
        var copie = vm.InsererApres(vm.Lignes[0], true);
        var vide = vm.InsererApres(null, false);
        Assert.Equal(["A1", "A1", "", ""], vm.Lignes.Select(l => l.CodeRouleau));
        Assert.Equal(("Unis", "Noir", 50d, ""), (copie.Gamme, copie.Couleur, copie.LongueurInitiale, vide.Couleur));

        async Task<string?> Enregistrer() { await vm.EnregistrerCommand.ExecuteAsync(null); return vm.MessageErreur; }
        // Each save stops at the first error: the header is checked, then incomplete lines, then
        // duplicate codes.
        Assert.Equal(Lang.Get("Reception_EnteteRequise"), await Enregistrer());
        (vm.Reference, vm.Fournisseur) = (vm.References[0], vm.Fournisseurs[0]);
        Assert.Equal(Lang.Get("Reception_LigneIncomplete"), await Enregistrer());
        vm.Lignes.Remove(vide);
        // After the blank row is removed, the rows are A1, the A1 copy and an empty code. Filling
        // that empty code leaves only the duplicate A1 to report.
        vm.Lignes[2].CodeRouleau = "A2";
        Assert.Equal(string.Format(Lang.Get("Reception_CodeEnDouble"), "A1"), await Enregistrer());
        copie.CodeRouleau = "A3";
        (vm.MontantTotal, vm.Acompte) = (1000, 200);
        vm.AjouterEcheanceCommand.Execute(null);
        vm.AjouterEcheanceCommand.Execute(null);
        // The first instalment is prefilled with the remainder, 1000 − 200 = 800. The second gets
        // 0 because nothing remains.
        Assert.Equal([800m, 0m], vm.Echeances.Select(e => e.MontantPrevu));
        // The 800 + 0 split is still refused. The 500 + 300 split below is accepted.
        Assert.NotNull(await Enregistrer());
        (vm.Echeances[0].MontantPrevu, vm.Echeances[1].MontantPrevu) = (500, 300);
        Assert.Null(await Enregistrer());
        var balle = _dialogues.Reception!;
        // The three rolls, A1, A3 and A2, sit under one range and one colour, with two
        // instalments.
        Assert.Equal((3, 2), (balle.Gammes.Single().Couleurs.Single().Rouleaux.Count, balle.Echeances.Count));
    }

    [Fact]
    public async Task Vente_des_rouleaux_choisis_au_lot_avec_TVA_et_credit_controle()
    {
        Rouleau r1 = new() { CodeRouleau = "B1", LongueurInitiale = 10 }, r2 = new() { CodeRouleau = "B2", LongueurInitiale = 5 };
        // FournisseurId = 1 relies on the seeded supplier taking id 1 in a fresh database.
        await new ReceptionService(_f, new CouleurConnueService(_f)).EnregistrerReceptionAsync(new Balle
        {
            CodeBalle = "B", ReferenceId = _ref.Id, FournisseurId = 1, Gammes = { new Gamme { Nom = "G", Couleurs =
            { new Couleur { Nom = "Bleu", Rouleaux = { r1, r2 } }, new Couleur { Nom = "Rouge", Rouleaux = { new() { CodeRouleau = "C1", LongueurInitiale = 8 } } } } } },
        });
        var lot = new VenteLotViewModel(new StockService(_f));
        // r2 is excluded, so "Bleu" offers only r1, giving "1 / 1" once it is selected.
        await lot.InitialiserAsync([r2.Id], _ref.Id);
        Assert.Equal(["Bleu", "Rouge"], lot.Couleurs.Select(c => c.Libelle).Order());
        lot.ValiderCommand.Execute(null);
        // Validating with no roll selected gives the no-roll message.
        Assert.Equal(Lang.Get("Commun_AucunRouleau"), lot.MessageErreur);
        var bleu = lot.Couleurs.Single(c => c.Libelle == "Bleu");
        bleu.ToutSelectionne = true;
        Assert.StartsWith("1 / 1", bleu.SousTotalTexte);
        lot.PrixMetre = 100;
        lot.ValiderCommand.Execute(null);
        var l = Assert.Single(lot.LignesChoisies);
        // One line holds the whole 10 m roll at 100, with the roll code as Lot.
        Assert.Equal((r1.Id, 10d, 100m, "B1"), (l.RouleauId, l.QuantiteMetres, l.PrixMetre, l.Lot));

        _dialogues.Lot = lot.LignesChoisies;
        var vm = new NouvelleVenteViewModel(new VenteService(_f), new ClientService(_f), new ParametresService(_f), _dialogues);
        await vm.ChargerAsync();
        await vm.AjouterLignesCommand.ExecuteAsync(null);
        // 10 m × 100 = 1000 HT, plus 19% VAT from the seeded settings: 190, for 1190 TTC.
        Assert.Equal((1000m, 190m, 1190m), (vm.MontantHT, vm.MontantTva, vm.MontantTTC));
        // The second payment mode makes a client required.
        vm.ModeChoisi = vm.ModesPaiement[1];
        await vm.EnregistrerCommand.ExecuteAsync(null);
        Assert.Equal(Lang.Get("Vente_ClientRequis"), vm.MessageErreur);
        (vm.Client, vm.Acompte) = (vm.Clients[0], 1500);
        await vm.EnregistrerCommand.ExecuteAsync(null);
        // A deposit of 1500 is above the 1190 total.
        Assert.Equal(Lang.Get("Vente_AcompteTropEleve"), vm.MessageErreur);
        vm.Acompte = 500;
        await vm.EnregistrerCommand.ExecuteAsync(null);
        var v = _dialogues.Document!;
        // After saving, the sale reaches the document dialog with 500 paid, and the form clears
        // its lines and client.
        Assert.Equal((1190m, 500m, "Amine", 0, null), (v.MontantTTC, v.MontantPaye, v.Client!.Nom, vm.Lignes.Count, vm.Client));
    }
}
