/*
 * Loads and saves the company settings as a single row, each call on its own context. Reading
 * takes the row with the lowest Id.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>L'unique ligne des paramètres de la société.</summary>
public class ParametresService : IParametresService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique;

    public ParametresService(IDbContextFactory<ObdatixDbContext> fabrique) => _fabrique = fabrique;

    /// <summary>Une ligne neuve (non enregistrée) tant qu'aucune n'existe.</summary>
    public async Task<ParametresSociete> GetAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // With no row yet, a new unsaved object is returned so callers never get null.
        return await db.ParametresSociete.AsNoTracking().OrderBy(p => p.Id).FirstOrDefaultAsync() ?? new ParametresSociete();
    }

    public async Task EnregistrerAsync(ParametresSociete parametres)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The row from GetAsync is untracked, so Update attaches it and writes all its columns.
        db.ParametresSociete.Update(parametres);
        await db.SaveChangesAsync();
    }
}
