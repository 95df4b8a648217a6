using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Obdatix.App.Data;

namespace Obdatix.App.Tests;

/// <summary>Une base SQLite neuve par test, dans un dossier temporaire.</summary>
public static class TestDb
{
    /// <summary>Les données de l'application (réglages, session, licence) vont dans un dossier temporaire.</summary>
    [ModuleInitializer]
    internal static void Initialiser()
        => ObdatixPaths.DataDirectory = Path.Combine(Path.GetTempPath(), "obdatix-tests-" + Guid.NewGuid().ToString("N"));

    public static IDbContextFactory<ObdatixDbContext> Creer()
    {
        var chemin = Path.Combine(Path.GetTempPath(), $"obdatix-{Guid.NewGuid():N}.db");
        var fabrique = new PooledDbContextFactory<ObdatixDbContext>(ObdatixDbContext.Options(chemin));
        ObdatixDbContext.Ouvrir(fabrique);
        return fabrique;
    }
}
