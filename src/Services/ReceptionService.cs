using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Réception des balles : entrée en stock, acompte payé en caisse, note d'arrivage.</summary>
public class ReceptionService(IDbContextFactory<ObdatixDbContext> fabrique, ICouleurConnueService couleursConnues) : IReceptionService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;
    private readonly ICouleurConnueService _couleursConnues = couleursConnues;

    /// <summary>
    /// Enregistre la balle, ses gammes, couleurs, rouleaux (un mouvement d'entrée chacun) et échéances
    /// en une transaction ; l'acompte sort de la caisse. Un code de rouleau déjà en base est refusé.
    /// </summary>
    public async Task<Balle> EnregistrerReceptionAsync(Balle balle)
    {
        var couleurs = balle.Gammes.SelectMany(g => g.Couleurs).ToList();
        var rouleaux = couleurs.SelectMany(c => c.Rouleaux).ToList();
        await using (var db = await _fabrique.CreateDbContextAsync())
        {
            var codes = rouleaux.Select(r => r.CodeRouleau).ToList();
            var existant = await db.Rouleaux.Where(r => codes.Contains(r.CodeRouleau)).Select(r => r.CodeRouleau).FirstOrDefaultAsync();
            if (existant is not null)
                throw new InvalidOperationException(string.Format(Lang.Get("Reception_CodeRouleauExiste"), existant));

            foreach (var r in rouleaux)
            {
                r.LongueurRestante = r.LongueurInitiale;
                r.Statut = StatutRouleau.Disponible;
                r.Mouvements.Add(new MouvementStock { Type = TypeMouvement.Entree, QuantiteMetres = r.LongueurInitiale, Date = balle.DateReception });
            }
            await using var transaction = await db.Database.BeginTransactionAsync();
            db.Balles.Add(balle);
            await db.SaveChangesAsync();
            if (balle.Acompte > 0)
            {
                db.MouvementsCaisse.Add(new MouvementCaisse
                {
                    Sens = SensCaisse.Sortie, Categorie = CategorieCaisse.PaiementFournisseur, Montant = balle.Acompte, BalleId = balle.Id,
                    Libelle = string.Format(Lang.Get("Reception_AcompteLibelle"), balle.CodeBalle),
                });
                await db.SaveChangesAsync();
            }
            await transaction.CommitAsync();
            // La référence et le fournisseur servent au document de réception.
            await db.Entry(balle).Reference(b => b.Reference).LoadAsync();
            await db.Entry(balle).Reference(b => b.Fournisseur).LoadAsync();
        }
        // Après la transaction : le service des couleurs écrit par sa propre connexion.
        await _couleursConnues.MemoriserAsync(couleurs.Select(c => c.Nom));
        return balle;
    }

    /// <summary>« ARR-année-numéro », le numéro suivant le plus haut déjà donné cette année-là.</summary>
    public async Task<string> ProchainCodeArrivageAsync(int annee)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var prefixe = $"ARR-{annee}-";
        var codes = await db.Balles.Where(b => b.CodeBalle.StartsWith(prefixe)).Select(b => b.CodeBalle).ToListAsync();
        var max = codes.Select(c => int.TryParse(c[prefixe.Length..], out var n) ? n : 0).DefaultIfEmpty(0).Max();
        return $"{prefixe}{max + 1:000}";
    }

    public async Task<string?> GetNoteBalleAsync(int balleId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return await db.Balles.Where(b => b.Id == balleId).Select(b => b.Note).FirstOrDefaultAsync();
    }

    /// <summary>Une note vide efface la note.</summary>
    public async Task DefinirNoteBalleAsync(int balleId, string? note)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var valeur = string.IsNullOrWhiteSpace(note) ? null : note.Trim();
        await db.Balles.Where(b => b.Id == balleId).ExecuteUpdateAsync(s => s.SetProperty(b => b.Note, valeur));
    }
}
