/*
 * Reads, adds and updates client records, opening a new database context for each call and
 * disposing it when the call ends. The list call loads every client with their sales and those
 * sales' payments, without tracking and sorted by name. It then works out each client's
 * outstanding credit in memory.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Fiches clients, avec le crédit en cours (TTC des ventes moins leurs paiements).</summary>
public class ClientService : IClientService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique;

    public ClientService(IDbContextFactory<ObdatixDbContext> fabrique) => _fabrique = fabrique;

    public async Task<List<Client>> GetClientsAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Sales and their payments are loaded with each client so the credit can be summed in
        // memory below.
        var clients = await db.Clients.AsNoTracking().Include(c => c.Ventes).ThenInclude(v => v.Paiements)
            .OrderBy(c => c.Nom).ToListAsync();
        // Credit is the sum over all of the client's sales of TTC minus paid, with no status
        // filter: sales of 1000/400 and 500/500 give 600, and a client with no sales gets 0.
        foreach (var c in clients)
            c.CreditEnCours = c.Ventes.Sum(v => v.MontantTTC - v.MontantPaye);
        return clients;
    }

    public async Task<Client> AjouterClientAsync(Client client)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        db.Clients.Add(client);
        await db.SaveChangesAsync();
        return client;
    }

    public async Task MettreAJourClientAsync(Client client)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The instance comes from outside this context, so it is attached as Modified and all of
        // its mapped columns are written on save.
        db.Entry(client).State = EntityState.Modified;
        await db.SaveChangesAsync();
    }
}
