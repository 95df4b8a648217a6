/*
 * Declares client records: list them all, add one and get a Client back, or update one.
 */
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Gestion des fiches clients.</summary>
public interface IClientService
{
    Task<List<Client>> GetClientsAsync();
    Task<Client> AjouterClientAsync(Client client);
    Task MettreAJourClientAsync(Client client);
}
