/*
 * Entity Framework Core context over the shop's SQLite file, with one set per entity and unique
 * indexes declared in the model. Services create instances from the registered factory. Ouvrir
 * creates the schema once at startup, and Options builds equivalent options for any file path,
 * outside the container.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Models;

namespace Obdatix.App.Data;

/// <summary>
/// La base de la boutique (SQLite). Les services l'obtiennent d'un IDbContextFactory.
/// </summary>
public class ObdatixDbContext(DbContextOptions<ObdatixDbContext> options) : DbContext(options)
{
    /// <summary>
    /// Each set is an expression-bodied call to Set, so no set fields need initialising with the
    /// primary constructor.
    /// </summary>
    public DbSet<Reference> References => Set<Reference>();
    public DbSet<Categorie> Categories => Set<Categorie>();
    public DbSet<Balle> Balles => Set<Balle>();
    public DbSet<Gamme> Gammes => Set<Gamme>();
    public DbSet<Couleur> Couleurs => Set<Couleur>();
    public DbSet<Rouleau> Rouleaux => Set<Rouleau>();
    public DbSet<MouvementStock> MouvementsStock => Set<MouvementStock>();
    public DbSet<EcheancePaiement> Echeances => Set<EcheancePaiement>();
    public DbSet<PaiementBalle> PaiementsBalle => Set<PaiementBalle>();
    public DbSet<Fournisseur> Fournisseurs => Set<Fournisseur>();
    public DbSet<Client> Clients => Set<Client>();
    public DbSet<Vente> Ventes => Set<Vente>();
    public DbSet<LigneVente> LignesVente => Set<LigneVente>();
    public DbSet<PaiementVente> PaiementsVente => Set<PaiementVente>();
    public DbSet<Retour> Retours => Set<Retour>();
    public DbSet<MouvementCaisse> MouvementsCaisse => Set<MouvementCaisse>();
    public DbSet<Employe> Employes => Set<Employe>();
    public DbSet<PaiementSalaire> PaiementsSalaire => Set<PaiementSalaire>();
    public DbSet<Utilisateur> Utilisateurs => Set<Utilisateur>();
    public DbSet<ParametresSociete> ParametresSociete => Set<ParametresSociete>();
    public DbSet<CouleurConnue> CouleursConnues => Set<CouleurConnue>();

    /// <summary>Options de la base SQLite à ce chemin.</summary>
    public static DbContextOptions<ObdatixDbContext> Options(string cheminBase)
        => new DbContextOptionsBuilder<ObdatixDbContext>().UseSqlite($"Data Source={cheminBase}").Options;

    /// <summary>Ouvre la base : crée le schéma s'il n'existe pas encore.</summary>
    public static void Ouvrir(IDbContextFactory<ObdatixDbContext> fabrique)
    {
        // EnsureCreated builds the database and tables only when they are absent. It never alters
        // an existing schema, so a model change does not reach an existing file through this call.
        using var db = fabrique.CreateDbContext();
        db.Database.EnsureCreated();
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Unique indexes: a second reference with the same Code, a second user with the same
        // Identifiant, or a duplicate colour Nom makes SaveChanges throw a database update
        // exception.
        modelBuilder.Entity<Reference>().HasIndex(r => r.Code).IsUnique();
        modelBuilder.Entity<Utilisateur>().HasIndex(u => u.Identifiant).IsUnique();
        modelBuilder.Entity<CouleurConnue>().HasIndex(c => c.Nom).IsUnique();
    }
}
