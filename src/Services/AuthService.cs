/*
 * Manages accounts stored in the database and keeps the connected user in memory, persisting that
 * user's Id in a session file. Each method opens and disposes its own context from the factory.
 * Login writes the session file, logout deletes it, and RestaurerSessionAsync reads it back at
 * startup. Employee creation checks the identifier and the licence's employee limit before
 * delegating to CreerCompteAsync. Both password resets share one helper that saves through the
 * caller's context.
 */
using System.IO;
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Comptes, connexion et session mémorisée (l'Id du compte dans un fichier du dossier des données).</summary>
public class AuthService : IAuthService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique;
    private readonly ILicenseService _licence;

    public AuthService(IDbContextFactory<ObdatixDbContext> fabrique, ILicenseService licence)
    {
        _fabrique = fabrique;
        _licence = licence;
    }

    /// <summary>
    /// The file holds only the user Id as text, never the password or its hash.
    /// </summary>
    private static string FichierSession => Path.Combine(ObdatixPaths.DataDirectory, "session");

    public Utilisateur? UtilisateurCourant { get; private set; }
    public bool EstConnecte => UtilisateurCourant is not null;
    /// <summary>
    /// Both role checks are false when nobody is connected.
    /// </summary>
    public bool EstPatron => UtilisateurCourant?.Role == RoleUtilisateur.Patron;
    public bool EstEmploye => UtilisateurCourant?.Role == RoleUtilisateur.Employe;

    public async Task<bool> CompteExisteAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return await db.Utilisateurs.AnyAsync();
    }

    public async Task<bool> RestaurerSessionAsync()
    {
        // A missing file or non-numeric content means there is no session. An Id whose user has
        // since been deleted also returns false, because UtilisateurCourant is left null.
        if (!File.Exists(FichierSession) || !int.TryParse(File.ReadAllText(FichierSession), out var id)) return false;
        await using var db = await _fabrique.CreateDbContextAsync();
        // Loaded without tracking because the context is disposed on return while the entity lives
        // on as UtilisateurCourant.
        UtilisateurCourant = await db.Utilisateurs.AsNoTracking().FirstOrDefaultAsync(u => u.Id == id);
        return EstConnecte;
    }

    public async Task CreerCompteAsync(string identifiant, string motDePasse,
        RoleUtilisateur role = RoleUtilisateur.Patron, string? consentementVersion = null)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The identifier is trimmed and only a hash of the password is stored; the consent date is
        // set, in UTC, only when a consent version is given.
        db.Utilisateurs.Add(new Utilisateur
        {
            Identifiant = identifiant.Trim(),
            MotDePasseHash = PasswordHasher.Hacher(motDePasse),
            Role = role,
            ConsentementVersion = consentementVersion,
            ConsentementDateUtc = consentementVersion is null ? null : DateTime.UtcNow,
        });
        // A duplicate identifier violates the unique index and makes this save throw.
        await db.SaveChangesAsync();
    }

    public async Task<(bool, string)> ConnexionAsync(string identifiant, string motDePasse)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The typed identifier is trimmed the same way as at creation, so surrounding spaces still
        // match.
        var u = await db.Utilisateurs.AsNoTracking().FirstOrDefaultAsync(x => x.Identifiant == identifiant.Trim());
        if (u is null) return (false, Lang.Get("Auth_CompteInconnu"));
        if (!PasswordHasher.Verifier(motDePasse, u.MotDePasseHash)) return (false, Lang.Get("Auth_MdpIncorrect"));
        UtilisateurCourant = u;
        // Only a successful login writes the session file, which lets the next start skip the
        // login window.
        File.WriteAllText(FichierSession, u.Id.ToString());
        return (true, string.Empty);
    }

    public async Task<(bool, string)> ReinitialiserMotDePasseAsync(string identifiant, string nouveauMotDePasse)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // This query is tracked, unlike the read-only ones, because the helper modifies this
        // entity and saves through the same context.
        var u = await db.Utilisateurs.FirstOrDefaultAsync(x => x.Identifiant == identifiant.Trim());
        return await ChangerMotDePasseAsync(db, u, nouveauMotDePasse);
    }

    public void Deconnecter()
    {
        UtilisateurCourant = null;
        // File.Delete does not throw when the file is absent, so logging out twice raises no
        // error.
        File.Delete(FichierSession);
    }

    public async Task<IReadOnlyList<Utilisateur>> ListerComptesAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Sorted by the role's enum value, then by identifier.
        return await db.Utilisateurs.AsNoTracking().OrderBy(u => u.Role).ThenBy(u => u.Identifiant).ToListAsync();
    }

    public async Task<IReadOnlyList<Utilisateur>> ListerEmployesAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return await db.Utilisateurs.AsNoTracking().Where(u => u.Role == RoleUtilisateur.Employe)
            .OrderBy(u => u.Identifiant).ToListAsync();
    }

    public async Task<(bool, string)> CreerEmployeAsync(string identifiant, string motDePasse)
    {
        // Checks run in a scope that closes before CreerCompteAsync opens its own context.
        // Example: with a limit of 2 and two employees, the count 2 is >= 2, so a third employee
        // is refused.
        await using (var db = await _fabrique.CreateDbContextAsync())
        {
            if (await db.Utilisateurs.AnyAsync(u => u.Identifiant == identifiant.Trim()))
                return (false, Lang.Get("Auth_IdentifiantPris"));
            var max = _licence.ComptesEmployesMax();
            if (await db.Utilisateurs.CountAsync(u => u.Role == RoleUtilisateur.Employe) >= max)
                return (false, string.Format(Lang.Get("Auth_LimiteEmployes"), max));
        }
        await CreerCompteAsync(identifiant, motDePasse, RoleUtilisateur.Employe);
        return (true, string.Empty);
    }

    public async Task<(bool, string)> ReinitialiserMotDePasseEmployeAsync(int id, string nouveauMotDePasse)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Because of the role filter, an Id that is not an employee, such as the owner's, reports
        // an unknown account and changes nothing.
        var u = await db.Utilisateurs.FirstOrDefaultAsync(x => x.Id == id && x.Role == RoleUtilisateur.Employe);
        return await ChangerMotDePasseAsync(db, u, nouveauMotDePasse);
    }

    public async Task SupprimerEmployeAsync(int id)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Deletes directly in the database without loading the row; a non-employee Id deletes
        // nothing and raises no error.
        await db.Utilisateurs.Where(u => u.Id == id && u.Role == RoleUtilisateur.Employe).ExecuteDeleteAsync();
    }

    private static async Task<(bool, string)> ChangerMotDePasseAsync(ObdatixDbContext db, Utilisateur? u, string motDePasse)
    {
        // A null user from either lookup produces the unknown-account message.
        if (u is null) return (false, Lang.Get("Auth_CompteInconnu"));
        u.MotDePasseHash = PasswordHasher.Hacher(motDePasse);
        await db.SaveChangesAsync();
        return (true, string.Empty);
    }
}
