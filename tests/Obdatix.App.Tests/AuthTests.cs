/*
 * Tests AuthService on a fresh test database: account creation and login errors, a session
 * restored by a new instance until logout, and employee management.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

/// <summary>La session mémorisée est un fichier partagé : ces tests tournent l'un après l'autre.</summary>
[Collection("Session")]
public class AuthTests
{
    /// <summary>
    /// Passing the same factory lets several service instances share one database.
    /// </summary>
    private static AuthService Nouveau(IDbContextFactory<ObdatixDbContext>? f = null) => new(f ?? TestDb.Creer(), new LicenseService());

    [Fact]
    public async Task Creation_du_compte_puis_connexion()
    {
        var auth = Nouveau();
        Assert.False(await auth.CompteExisteAsync());
        await auth.CreerCompteAsync("ali", "secret", consentementVersion: TextesLegaux.Version);

        // Login returns a success and message pair; a wrong password and an unknown login give
        // different messages, and neither connects anyone.
        Assert.Equal((false, Lang.Get("Auth_MdpIncorrect")), await auth.ConnexionAsync("ali", "faux"));
        Assert.Equal((false, Lang.Get("Auth_CompteInconnu")), await auth.ConnexionAsync("omar", "secret"));
        Assert.False(auth.EstConnecte);

        Assert.True((await auth.ConnexionAsync("ali", "secret")).Item1);
        Assert.True(auth.EstPatron);
        Assert.Equal(TextesLegaux.Version, auth.UtilisateurCourant!.ConsentementVersion);
        Assert.NotNull(auth.UtilisateurCourant.ConsentementDateUtc);
    }

    [Fact]
    public async Task La_session_revient_au_demarrage_jusqu_a_la_deconnexion()
    {
        var fabrique = TestDb.Creer();
        var auth = Nouveau(fabrique);
        await auth.CreerCompteAsync("ali", "secret");
        await auth.ConnexionAsync("ali", "secret");

        // A second instance on the same database restores the session saved by the first login.
        var suivant = Nouveau(fabrique);
        Assert.True(await suivant.RestaurerSessionAsync());
        Assert.Equal("ali", suivant.UtilisateurCourant!.Identifiant);

        suivant.Deconnecter();
        // After logout, no instance can restore a session.
        Assert.False(await Nouveau(fabrique).RestaurerSessionAsync());
    }

    [Fact]
    public async Task Un_employe_est_cree_reinitialise_puis_supprime()
    {
        var auth = Nouveau();
        await auth.CreerCompteAsync("patron", "secret");
        // The owner's login cannot be reused for an employee.
        Assert.Equal((false, Lang.Get("Auth_IdentifiantPris")), await auth.CreerEmployeAsync("patron", "x"));
        Assert.True((await auth.CreerEmployeAsync("sara", "1234")).Item1);

        var sara = Assert.Single(await auth.ListerEmployesAsync());
        Assert.True((await auth.ReinitialiserMotDePasseEmployeAsync(sara.Id, "5678")).Item1);
        Assert.True((await auth.ConnexionAsync("sara", "5678")).Item1);
        Assert.True(auth.EstEmploye);

        await auth.SupprimerEmployeAsync(sara.Id);
        Assert.Single(await auth.ListerComptesAsync());
        // Logs out so the remembered session does not carry into the next test of the collection.
        auth.Deconnecter();
    }
}
