/*
 * Opens each dialog modally. It resolves the view model from the application's service provider,
 * lets it load its data first where needed, then shows the window with that view model as
 * DataContext. Some methods return the dialog result, while others read an outcome from the view
 * model once the window has closed.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Obdatix.App.Models;
using Obdatix.App.ViewModels;
using Obdatix.App.Views;

namespace Obdatix.App.Services;

/// <summary>Ouvre chaque dialogue en modal au-dessus de la fenêtre active, avec son modèle de vue de la composition.</summary>
public class DialogService : IDialogService
{
    /// <summary>
    /// GetRequiredService throws when the type is not registered, and whether the instance is new
    /// depends on its registration.
    /// </summary>
    private static T Vm<T>() where T : notnull => App.Services.GetRequiredService<T>();

    private static bool Ouvrir(Window fenetre, object vm)
    {
        fenetre.DataContext = vm;
        // The active window becomes the owner, falling back to the main window; when neither
        // exists, the dialog has no owner.
        fenetre.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                        ?? Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
        // ShowDialog blocks until the window closes, and a false or null result both give false.
        return fenetre.ShowDialog() == true;
    }

    public async Task<bool> OuvrirReceptionBalleAsync()
    {
        var vm = Vm<ReceptionBalleViewModel>();
        // Loading is awaited before showing, so the window opens already filled.
        await vm.ChargerAsync();
        return Ouvrir(new ReceptionBalleWindow(), vm);
    }

    public async Task<bool> OuvrirNoteArrivageAsync(int balleId)
    {
        var vm = Vm<NoteArrivageViewModel>();
        await vm.InitialiserAsync(balleId);
        return Ouvrir(new NoteArrivageWindow(), vm);
    }

    public bool OuvrirNouvelleReference() => Ouvrir(new ReferenceEditWindow(), Vm<ReferenceEditViewModel>());

    public async Task<bool> OuvrirModifierReferenceAsync(int referenceId)
    {
        var vm = Vm<ReferenceEditViewModel>();
        await vm.ChargerAsync(referenceId);
        return Ouvrir(new ReferenceEditWindow(), vm);
    }

    public async Task<List<LigneVenteVM>> OuvrirVenteLotAsync(IReadOnlyCollection<int> rouleauxExclus, int? referencePreselectionnee)
    {
        var vm = Vm<VenteLotViewModel>();
        await vm.InitialiserAsync(rouleauxExclus, referencePreselectionnee);
        // The dialog result is ignored here, and the caller gets whatever lines the view model
        // holds once the window has closed.
        Ouvrir(new VenteLotWindow(), vm);
        return vm.LignesChoisies;
    }

    /// <summary>
    /// Runs synchronously and returns a completed task.
    /// </summary>
    public Task AfficherDocumentAsync(Vente vente)
    {
        var vm = Vm<DocumentApercuViewModel>();
        vm.Initialiser(vente);
        Ouvrir(new DocumentApercuWindow(), vm);
        return Task.CompletedTask;
    }

    public async Task<bool> OuvrirVenteDetailAsync(int venteId)
    {
        var vm = Vm<VenteDetailViewModel>();
        await vm.InitialiserAsync(venteId);
        Ouvrir(new VenteDetailWindow(), vm);
        // Returns whether a return was recorded in the view model, not the dialog result.
        return vm.AEuLieuRetour;
    }

    public async Task<bool> OuvrirOnboardingAsync()
    {
        var vm = Vm<OnboardingViewModel>();
        await vm.ChargerAsync();
        return Ouvrir(new OnboardingWindow(), vm);
    }

    public bool OuvrirActivation() => Ouvrir(new ActivationWindow(), Vm<ActivationViewModel>());

    public void OuvrirAPropos() => Ouvrir(new AProposWindow(), Vm<AProposViewModel>());

    public void OuvrirRemerciement() => Ouvrir(new RemerciementWindow(), Vm<RemerciementViewModel>());

    public bool OuvrirConfirmationReinitialisation()
        => Ouvrir(new ReinitialisationWindow(), Vm<ReinitialisationViewModel>());

    public void ProposerDocumentReception(Balle balle)
    {
        var vm = Vm<ReceptionDocumentViewModel>();
        vm.Initialiser(balle);
        Ouvrir(new ReceptionDocumentWindow(), vm);
    }
}
