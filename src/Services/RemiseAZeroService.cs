using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;

namespace Obdatix.App.Services;

/// <summary>
/// Efface les opérations de la boutique (ventes, balles, stock, caisse, salaires versés) et garde les comptes,
/// la société, les références, les clients, les fournisseurs et les employés.
/// </summary>
public class RemiseAZeroService(IDbContextFactory<ObdatixDbContext> fabrique) : IRemiseAZeroService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task ReinitialiserAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        await using var transaction = await db.Database.BeginTransactionAsync();
        // Des dépendants vers leurs parents, pour respecter les clés étrangères.
        await db.Retours.ExecuteDeleteAsync();
        await db.PaiementsVente.ExecuteDeleteAsync();
        await db.LignesVente.ExecuteDeleteAsync();
        await db.Ventes.ExecuteDeleteAsync();
        await db.MouvementsStock.ExecuteDeleteAsync();
        await db.MouvementsCaisse.ExecuteDeleteAsync();
        await db.PaiementsSalaire.ExecuteDeleteAsync();
        await db.Rouleaux.ExecuteDeleteAsync();
        await db.Couleurs.ExecuteDeleteAsync();
        await db.Gammes.ExecuteDeleteAsync();
        await db.Echeances.ExecuteDeleteAsync();
        await db.PaiementsBalle.ExecuteDeleteAsync();
        await db.Balles.ExecuteDeleteAsync();
        await transaction.CommitAsync();
    }
}
