/*
 * Stores colour names entered before so they can be offered again. Reading returns the names
 * sorted by the current culture, ignoring case. Memorising merges new names into the stored set,
 * skipping blanks and case-insensitive duplicates, and saves once.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Noms de couleurs déjà saisis, proposés à nouveau.</summary>
public class CouleurConnueService : ICouleurConnueService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique;

    public CouleurConnueService(IDbContextFactory<ObdatixDbContext> fabrique) => _fabrique = fabrique;

    public async Task<List<string>> GetNomsAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var noms = await db.CouleursConnues.Select(c => c.Nom).ToListAsync();
        // Sorting happens after loading so the culture-aware, case-insensitive comparer applies,
        // for example "bleu" before "Rouge".
        return noms.Order(StringComparer.CurrentCultureIgnoreCase).ToList();
    }

    /// <summary>Noms rognés, vides ignorés, sans doublon à la casse près.</summary>
    public async Task MemoriserAsync(IEnumerable<string> noms)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The set is seeded with stored names and also takes each new name, so duplicates inside
        // the input are caught: with "Rouge" stored, the input " rouge ", "Vert", "VERT" adds only
        // "Vert".
        var connus = new HashSet<string>(await db.CouleursConnues.Select(c => c.Nom).ToListAsync(), StringComparer.OrdinalIgnoreCase);
        foreach (var nom in noms.Select(n => n.Trim()).Where(n => n.Length > 0))
            if (connus.Add(nom)) db.CouleursConnues.Add(new CouleurConnue { Nom = nom });
        // A single save covers all the additions, and nothing is written when every name was
        // already known.
        await db.SaveChangesAsync();
    }
}
