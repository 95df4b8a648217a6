/*
 * Lists suppliers and edits them through a separate Edition copy, so typing in the form never
 * touches the listed object. Selecting a supplier copies its fields into Edition, and Nouveau
 * clears both. Saving checks name and phone with Tiers.Erreur, trims the name, then adds or
 * updates depending on Id and reloads the list.
 */
using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Fournisseurs avec leur dette (vue par le patron seulement) : ajout, modification.</summary>
public partial class FournisseursViewModel(IFournisseurService fournisseurs, IAuthService auth) : ObservableObject
{
    public ObservableCollection<Fournisseur> Fournisseurs { get; } = [];
    public bool EstPatron => auth.EstPatron;

    [ObservableProperty] private Fournisseur? _selection;
    /// <summary>Copie modifiée du fournisseur choisi ; Id 0 pour un nouveau fournisseur.</summary>
    [ObservableProperty] private Fournisseur _edition = new();
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        Fournisseurs.Clear();
        foreach (var f in await fournisseurs.GetFournisseursAsync()) Fournisseurs.Add(f);
    }

    /// <summary>
    /// A copy is made rather than a reference, so unsaved edits leave the listed supplier
    /// unchanged. A null selection gives a blank form with Id 0, which saves as a new supplier.
    /// </summary>
    partial void OnSelectionChanged(Fournisseur? value) => Edition = value is null ? new() : new()
    {
        Id = value.Id, Nom = value.Nom, Telephone = value.Telephone, Contact = value.Contact,
        Adresse = value.Adresse, Note = value.Note,
    };

    [RelayCommand]
    private void Nouveau() => (Selection, Edition) = (null, new());

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        // A non-null result stops the save and stays on screen. On success it is replaced by the
        // saved notice after the reload.
        Message = Tiers.Erreur(Edition.Nom, Edition.Telephone);
        if (Message is not null) return;
        Edition.Nom = Edition.Nom.Trim();
        if (Edition.Id == 0) await fournisseurs.AjouterFournisseurAsync(Edition);
        else await fournisseurs.MettreAJourFournisseurAsync(Edition);
        await ChargerAsync();
        Message = Lang.Get("Commun_Enregistre");
    }
}
