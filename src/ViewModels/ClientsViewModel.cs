using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Clients avec leur crédit en cours : ajout, modification, relevé.</summary>
public partial class ClientsViewModel(IClientService clients, ICreanceService creances, IDocumentService documents)
    : ObservableObject
{
    public ObservableCollection<Client> Clients { get; } = [];

    [ObservableProperty] private Client? _selection;
    /// <summary>Copie modifiée du client choisi ; Id 0 pour un nouveau client.</summary>
    [ObservableProperty] private Client _edition = new();
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        Clients.Clear();
        foreach (var c in await clients.GetClientsAsync()) Clients.Add(c);
    }

    /// <summary>
    /// Edition is a copy, so unsaved changes never alter the client shown in the list.
    /// </summary>
    partial void OnSelectionChanged(Client? value) => Edition = value is null ? new() : new()
    {
        Id = value.Id, Nom = value.Nom, Telephone = value.Telephone, Adresse = value.Adresse,
        Note = value.Note, DateCreation = value.DateCreation,
    };

    [RelayCommand]
    private void Nouveau() => (Selection, Edition) = (null, new());

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        // Null means valid. The name is checked first, so only one message shows at a time.
        Message = Tiers.Erreur(Edition.Nom, Edition.Telephone);
        if (Message is not null) return;
        // Trimming happens only after validation. The phone number is saved as typed.
        Edition.Nom = Edition.Nom.Trim();
        // Id 0 means a new client.
        if (Edition.Id == 0) await clients.AjouterClientAsync(Edition);
        else await clients.MettreAJourClientAsync(Edition);
        await ChargerAsync();
        Message = Lang.Get("Commun_Enregistre");
    }

    [RelayCommand]
    private async Task ReleveAsync()
    {
        if (Selection is null) { Message = Lang.Get("Commun_Selection"); return; }
        // The statement is built from the selected client's saved data, not from Edition.
        try { DocumentOuvert.Ouvrir(await documents.GenererReleveClientAsync(await creances.GetReleveAsync(Selection.Id))); }
        catch (Exception ex) { Message = ex.Message; }
    }
}

/// <summary>Règle commune des fiches : le nom est obligatoire, le téléphone, quand il est donné, doit être valide.</summary>
internal static class Tiers
{
    /// <summary>
    /// A blank phone number is allowed. Only a non-blank one has to pass EstTelephone.
    /// </summary>
    public static string? Erreur(string nom, string? telephone)
        => string.IsNullOrWhiteSpace(nom) ? Lang.Get("Tiers_NomRequis")
            : !string.IsNullOrWhiteSpace(telephone) && !Validations.EstTelephone(telephone) ? Lang.Get("Tiers_TelephoneInvalide")
            : null;
}
