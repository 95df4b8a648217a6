/*
 * Manages employees and their monthly pay. A month's summary sums the salary payments filed under
 * that year and month. Each recorded payment also adds a matching cash outflow in the same
 * SaveChanges, so both rows are stored together or not at all. Edits load the employee through
 * Trouver, which throws a localized error for an unknown id.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Employés, salaires du mois et versements (chacun sort de la caisse).</summary>
public class SalaireService(IDbContextFactory<ObdatixDbContext> fabrique) : ISalaireService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<List<SalaireEmployeResume>> GetResumeMoisAsync(int annee, int mois)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Every employee is loaded, inactive ones included, with only the payments filed for the
        // requested period; matching happens in memory.
        var employes = await db.Employes.AsNoTracking().ToListAsync();
        var paiements = await db.PaiementsSalaire.AsNoTracking()
            .Where(p => p.PeriodeAnnee == annee && p.PeriodeMois == mois).ToListAsync();
        // Active employees come first, because true sorts above false in descending order, then by
        // name.
        return employes.Select(e =>
        {
            // Advances and salary payments count alike. Example: salary 1500 with payments of 1000
            // and 700 gives TotalPayeMois 1700 and RestePayer max(0, -200) = 0.
            var paye = paiements.Where(p => p.EmployeId == e.Id).Sum(p => p.Montant);
            return new SalaireEmployeResume
            {
                EmployeId = e.Id, Nom = e.Nom, SalaireMensuel = e.SalaireMensuel, Actif = e.Actif,
                TotalPayeMois = paye, RestePayer = Math.Max(0, e.SalaireMensuel - paye),
            };
        }).OrderByDescending(r => r.Actif).ThenBy(r => r.Nom).ToList();
    }

    public async Task AjouterEmployeAsync(string nom, decimal salaireMensuel)
    {
        if (string.IsNullOrWhiteSpace(nom)) throw new InvalidOperationException(Lang.Get("Salaire_NomVide"));
        // A zero salary is accepted; only a negative one is rejected.
        VerifierSalaire(salaireMensuel);
        await using var db = await _fabrique.CreateDbContextAsync();
        db.Employes.Add(new Employe { Nom = nom.Trim(), SalaireMensuel = salaireMensuel });
        await db.SaveChangesAsync();
    }

    public async Task ModifierSalaireAsync(int employeId, decimal salaireMensuel)
    {
        VerifierSalaire(salaireMensuel);
        await using var db = await _fabrique.CreateDbContextAsync();
        (await Trouver(db, employeId)).SalaireMensuel = salaireMensuel;
        await db.SaveChangesAsync();
    }

    public async Task DefinirActifAsync(int employeId, bool actif)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        (await Trouver(db, employeId)).Actif = actif;
        await db.SaveChangesAsync();
    }

    public async Task EnregistrerVersementAsync(int employeId, TypePaiementSalaire type, decimal montant, int annee, int mois,
        string? note)
    {
        if (montant <= 0) throw new InvalidOperationException(Lang.Get("Finance_MontantInvalide"));
        await using var db = await _fabrique.CreateDbContextAsync();
        var employe = await Trouver(db, employeId);
        // One timestamp is shared by the payment and its cash movement. The period (annee, mois)
        // is stored separately, so a payment can be filed against another month than its date.
        var maintenant = DateTime.Now;
        db.PaiementsSalaire.Add(new PaiementSalaire
        {
            EmployeId = employeId, Montant = montant, Date = maintenant, Type = type,
            PeriodeAnnee = annee, PeriodeMois = mois, Note = note,
        });
        // Advances and regular payments get different label prefixes; the month is padded to two
        // digits, for example "03/2024".
        var libelle = Lang.Get(type == TypePaiementSalaire.Avance ? "Salaire_Avance" : "Salaire_Versement");
        db.MouvementsCaisse.Add(new MouvementCaisse
        {
            Date = maintenant, Sens = SensCaisse.Sortie, Montant = montant, Categorie = CategorieCaisse.Salaire,
            EmployeId = employeId, Libelle = $"{libelle} {employe.Nom} {mois:00}/{annee}",
        });
        // A single SaveChanges writes the payment and the cash outflow together.
        await db.SaveChangesAsync();
    }

    private static void VerifierSalaire(decimal salaire)
    {
        if (salaire < 0) throw new InvalidOperationException(Lang.Get("Salaire_Negatif"));
    }

    /// <summary>
    /// FindAsync may return an employee already tracked by this context; a null result becomes the
    /// localized "not found" error.
    /// </summary>
    private static async Task<Employe> Trouver(ObdatixDbContext db, int id)
        => await db.Employes.FindAsync(id) ?? throw new InvalidOperationException(Lang.Get("Finance_Introuvable"));
}
