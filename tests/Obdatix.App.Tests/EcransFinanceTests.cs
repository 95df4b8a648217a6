/*
 * Drives the finance screens' view models against a fresh database from TestDb.Creer. The tests
 * cover the summary's period choices and bounds, cash movement validation, and the employee
 * account limit tied to the license. They also check that the full reset waits for the
 * confirmation dialog.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Tests;

public class EcransFinanceTests
{
    /// <summary>
    /// Builds the settings view model on real services over one factory. Only the dialog service is
    /// supplied by the caller.
    /// </summary>
    private static ParametresViewModel Parametres(IDbContextFactory<ObdatixDbContext> f, IDialogService dialogues) =>
        new(new ParametresService(f), new AuthService(f, new LicenseService()), new ImpressionService(new ParametresService(f)),
            new SauvegardeService(f), new RemiseAZeroService(f), dialogues);

    [Fact]
    public async Task Le_bilan_propose_les_trois_periodes_de_la_date_et_calcule_celle_choisie()
    {
        var f = TestDb.Creer();
        // 11/03/2026 is a Wednesday, so its week starts on Monday 09/03. The month is the period
        // loaded first.
        var vm = new BilanViewModel(new BilanService(f), new DocumentService(new ParametresService(f))) { Date = new DateTime(2026, 3, 11) };
        await vm.ChargerAsync();
        Assert.Equal(["Semaine du 09/03/2026", "Mois 03/2026", "Année 2026"], vm.Periodes.Select(p => p.Libelle));
        Assert.Equal((PeriodeBilan.Mois, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)),
            (vm.Resultat!.Periode, vm.Resultat.Debut, vm.Resultat.Fin));

        // The week runs from Monday the 9th to Sunday the 15th.
        vm.Periode = PeriodeBilan.Semaine;
        await vm.ChargerAsync();
        Assert.Equal((new DateTime(2026, 3, 9), new DateTime(2026, 3, 15)), (vm.Resultat.Debut, vm.Resultat.Fin));
    }

    [Fact]
    public async Task La_caisse_refuse_un_mouvement_sans_montant_ou_sans_libelle()
    {
        var f = TestDb.Creer();
        var vm = new CaisseViewModel(new CaisseService(f), new PremiersPasService(f));
        await vm.ChargerAsync();

        (vm.Montant, vm.Libelle) = (0, "Café");
        // A zero amount is rejected first, then a blank label with a valid amount.
        await vm.AjouterCommand.ExecuteAsync(SensCaisse.Sortie);
        Assert.Equal(Lang.Get("Caisse_MontantInvalide"), vm.Message);
        (vm.Montant, vm.Libelle) = (50, " ");
        await vm.AjouterCommand.ExecuteAsync(SensCaisse.Sortie);
        Assert.Equal(Lang.Get("Caisse_LibelleRequis"), vm.Message);
        // Neither rejected attempt wrote a journal entry.
        Assert.Empty(vm.Journal);

        vm.Libelle = "Café";
        await vm.AjouterCommand.ExecuteAsync(SensCaisse.Sortie);
        // An outflow from an empty cash box makes the balance negative.
        Assert.Equal(-50, vm.Solde);
        // A manual outflow gets the DepenseManuelle category.
        Assert.Equal(CategorieCaisse.DepenseManuelle, Assert.Single(vm.Journal).Categorie);
    }

    [Fact]
    public async Task Les_comptes_employes_restent_dans_la_limite_de_la_licence()
    {
        // The fake's default makes every confirmation dialog return false.
        var vm = Parametres(TestDb.Creer(), Faux<IDialogService>.Creer().Objet);
        await vm.ChargerAsync();
        vm.NouvelIdentifiant = "sara";
        await vm.AjouterEmployeAsync("123");
        // "123" is below the four-character password minimum, so nothing is added.
        Assert.Equal(Lang.Get("Msg_NouveauMdpMin4"), vm.Message);
        // After "sara" and "lina" are created, "omar" is refused with the license-limit message.
        foreach (var nom in new[] { "sara", "lina", "omar" })
        {
            vm.NouvelIdentifiant = nom;
            await vm.AjouterEmployeAsync("1234");
        }
        Assert.Equal(string.Format(Lang.Get("Auth_LimiteEmployes"), LicenseService.ComptesSansLicence), vm.Message);
        // The list comes back as "lina" before "sara", not in insertion order.
        Assert.Equal(["lina", "sara"], vm.Employes.Select(e => e.Identifiant));
    }

    [Fact]
    public async Task La_remise_a_zero_attend_la_confirmation()
    {
        var f = TestDb.Creer();
        var caisse = new CaisseService(f);
        await caisse.AjouterManuelAsync(SensCaisse.Entree, 100, "Apport");
        var dialogues = Faux<IDialogService>.Creer();
        var vm = Parametres(f, dialogues.Objet);

        // With no chosen answer, the confirmation returns false, so the reset does not run and the
        // balance stays 100.
        await vm.ReinitialiserToutCommand.ExecuteAsync(null);
        Assert.Equal(100, await caisse.GetSoldeAsync());

        // Answering true lets the reset run, which clears the cash balance.
        dialogues.Reponses["OuvrirConfirmationReinitialisation"] = true;
        await vm.ReinitialiserToutCommand.ExecuteAsync(null);
        Assert.Equal(0, await caisse.GetSoldeAsync());
        Assert.Equal(Lang.Get("Param_ReinitFaite"), vm.Message);
    }
}
