/*
 * Tests MainViewModel navigation, role filtering, the command palette and notifications. Shell
 * builds the view model with four SectionShell entries and stubs every service with Faux.
 * Composition supplies a FausseSection as the view model for each section. The auth stub answers
 * property getters by name, which decides whether the user is an employee. FausseSection records
 * every ChargerAsync and RafraichirAsync call, and Appels reads that log back to show what
 * navigation triggered.
 */
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Tests;

public class ShellTests
{
    public class FausseSection : IRafraichissable
    {
        public List<string> Appels { get; } = new();
        public Task ChargerAsync() { Appels.Add("charger"); return Task.CompletedTask; }
        public Task RafraichirAsync() { Appels.Add("rafraichir"); return Task.CompletedTask; }
    }

    /// <summary>
    /// Returns a new FausseSection for any requested type, so each section's view model keeps its
    /// own call log.
    /// </summary>
    private sealed class Composition : IServiceProvider
    {
        public object GetService(Type type) => new FausseSection();
    }

    private static MainViewModel Shell(bool employe = false)
    {
        var auth = Faux<IAuthService>.Creer();
        // Faux answers getters by keys of the form get_Name; EstEmploye and EstPatron are set as
        // opposites.
        auth.Reponses["get_EstEmploye"] = employe;
        auth.Reponses["get_EstPatron"] = !employe;
        auth.Reponses["get_UtilisateurCourant"] = new Utilisateur { Identifiant = "amel" };
        // The third argument is the label key shown to employees, and null hides the section from
        // them. The employee test therefore sees Stock, Ventes and the Finance section relabelled
        // Nav_SoldesClients, but no dashboard.
        SectionShell Section(string nom, string cle, string? cleEmploye)
            => SectionShell.De<FausseSection>(nom, cle, cleEmploye, SymbolRegular.Home24, vm => vm.ChargerAsync());
        return new MainViewModel(
            [Section("dashboard", "Nav_TableauDeBord", null), Section("stock", "Nav_Stock", "Nav_Stock"),
             Section("ventes", "Nav_Ventes", "Nav_Ventes"), Section("finance", "Nav_Finance", "Nav_SoldesClients")],
            new Composition(), auth.Objet, Faux<IDashboardService>.Creer().Objet, Faux<ICreanceService>.Creer().Objet,
            Faux<IDetteService>.Creer().Objet, Faux<IParametresService>.Creer().Objet, Faux<IEssaiService>.Creer().Objet,
            Faux<ILicenseService>.Creer().Objet, Faux<IDialogService>.Creer().Objet,
            new MiseAJourViewModel(Faux<IMiseAJourService>.Creer().Objet));
    }

    /// <summary>
    /// Valid only after navigation has created the section's view model, since Vm is dereferenced
    /// with the null-forgiving operator.
    /// </summary>
    private static List<string> Appels(NavItem item) => ((FausseSection)item.Vm!).Appels;

    [Fact]
    public async Task Une_section_est_chargee_la_premiere_fois_puis_rafraichie()
    {
        var vm = Shell();
        var stock = vm.Sections[1];

        // Visiting, leaving and returning gives exactly one charger followed by one rafraichir:
        // the first visit loads, and later visits refresh.
        await vm.NaviguerAsync(stock);
        await vm.NaviguerAsync(vm.Sections[0]);
        await vm.NaviguerAsync(stock);

        Assert.Same(stock, vm.SectionCourante);
        Assert.Equal(["charger", "rafraichir"], Appels(stock));
    }

    [Fact]
    public void L_employe_n_a_ni_tableau_de_bord_ni_finance_complete()
    {
        var libelles = Shell(employe: true).Sections.Select(s => s.Libelle);
        Assert.Equal([Lang.Get("Nav_Stock"), Lang.Get("Nav_Ventes"), Lang.Get("Nav_SoldesClients")], libelles);
        Assert.Equal(4, Shell().Sections.Count);
    }

    [Fact]
    public async Task La_palette_filtre_sans_casse_ni_accents_et_va_a_l_element_choisi()
    {
        var vm = Shell();
        vm.OuvrirPaletteCommand.Execute(null);
        Assert.Equal(4, vm.PaletteItems.Count);

        // Uppercase TABLEAU still matches only the dashboard label, so the filter ignores case.
        vm.FiltrePalette = "TABLEAU";
        Assert.Equal([vm.Sections[0]], vm.PaletteItems);
        // Changing the filter resets the selection to 0. Moving up from 0 stays at 0, and moving
        // down once per item stops at the last index, so the selection is clamped rather than
        // wrapped.
        vm.FiltrePalette = "e";
        Assert.Equal(0, vm.IndexPalette);
        vm.PaletteHautCommand.Execute(null);
        Assert.Equal(0, vm.IndexPalette);
        foreach (var _ in vm.PaletteItems) vm.PaletteBasCommand.Execute(null);
        Assert.Equal(vm.PaletteItems.Count - 1, vm.IndexPalette);

        // The last item was never visited, so validating it loads it rather than refreshing it,
        // and also closes the palette.
        var choisi = vm.PaletteItems[^1];
        await vm.ValiderPaletteCommand.ExecuteAsync(null);
        Assert.False(vm.PaletteOuverte);
        Assert.Same(choisi, vm.SectionCourante);
        Assert.Equal(["charger"], Appels(choisi));
    }

    [Fact]
    public void Les_notifications_suivent_les_constats_et_menent_a_leur_section()
    {
        var vm = Shell();
        // A fixed date keeps the notification list independent of the day the test runs.
        var jour = new DateTime(2026, 2, 26);

        // With zeros, nulls and false no notification is built; with every input set, six are
        // built in the icon order asserted below.
        var rien = vm.ConstruireNotifications(0, 0, 0, null, jour, null, false);
        var toutes = vm.ConstruireNotifications(2, 1, 3, 31, jour, 5, true);

        Assert.Empty(rien);
        Assert.Equal([SymbolRegular.Warning24, SymbolRegular.CalendarClock24, SymbolRegular.Payment24,
            SymbolRegular.Wallet24, SymbolRegular.Clock24, SymbolRegular.ArrowDownload24], toutes.Select(n => n.Icone));
        // The fourth notification's detail is the Notif_PaieDetail text formatted with the first
        // argument, 2.
        Assert.Equal(string.Format(Lang.Get("Notif_PaieDetail"), 2), toutes[3].Detail);
        // Setting only the fourth argument, to 10, still yields an empty list.
        Assert.Empty(vm.ConstruireNotifications(0, 0, 0, 10, jour, null, false));
        // Each notification carries an action; running the first one navigates to the stock
        // section.
        toutes[0].Executer!();
        Assert.Equal("stock", vm.SectionCourante?.Section);
    }
}
