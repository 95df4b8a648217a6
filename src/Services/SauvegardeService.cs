/*
 * Export copies the live SQLite database with the backup API into a temporary file. It then zips
 * that copy with every photo and deletes the temporary copy, even on failure. Restore only checks
 * that the archive opens as a ZIP and holds the database entry. It then copies the archive to the
 * pending-restore path, leaving the running database unchanged.
 */
using System.IO;
using System.IO.Compression;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>
/// Sauvegarde : un ZIP avec une copie cohérente de la base (prise pendant que l'application tourne) et les photos.
/// Restauration : le ZIP vérifié est mis en attente, ObdatixPaths.AppliquerRestaurationEnAttente l'applique
/// au prochain démarrage, avant l'ouverture de la base.
/// </summary>
public class SauvegardeService(IDbContextFactory<ObdatixDbContext> fabrique) : ISauvegardeService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<string> ExporterAsync(string cheminZip)
    {
        var copie = Path.Combine(Path.GetTempPath(), $"obdatix-sauvegarde-{Guid.NewGuid():N}.db");
        try
        {
            await using (var db = await _fabrique.CreateDbContextAsync())
            {
                // The connection is opened explicitly so it stays open while BackupDatabase copies
                // from it.
                await db.Database.OpenConnectionAsync();
                // Pooling is off, so disposing this connection releases the temporary file and the
                // finally block can delete it.
                using var destination = new SqliteConnection($"Data Source={copie};Pooling=False");
                ((SqliteConnection)db.Database.GetDbConnection()).BackupDatabase(destination);
            }
            // An existing archive at the target is replaced; File.Delete does nothing when the
            // file is absent.
            File.Delete(cheminZip);
            using var zip = ZipFile.Open(cheminZip, ZipArchiveMode.Create);
            zip.CreateEntryFromFile(copie, ObdatixPaths.EntreeBaseZip);
            var photos = ObdatixPaths.PhotosDirectory;
            // Entry names keep the photo subfolders under the photo prefix, with forward slashes
            // as the ZIP separator.
            foreach (var fichier in Directory.EnumerateFiles(photos, "*", SearchOption.AllDirectories))
                zip.CreateEntryFromFile(fichier,
                    ObdatixPaths.DossierPhotosZip + Path.GetRelativePath(photos, fichier).Replace('\\', '/'));
        }
        finally
        {
            File.Delete(copie);
        }
        return cheminZip;
    }

    public void PreparerRestauration(string cheminZip)
    {
        try
        {
            // A file that is not a valid ZIP makes ZipFile throw InvalidDataException. That case
            // and a missing database entry both end in the same localized error.
            using var zip = ZipFile.OpenRead(cheminZip);
            if (zip.GetEntry(ObdatixPaths.EntreeBaseZip) is null)
                throw new InvalidOperationException(Lang.Get("Sauvegarde_ZipInvalide"));
        }
        catch (InvalidDataException)
        {
            throw new InvalidOperationException(Lang.Get("Sauvegarde_ZipInvalide"));
        }
        // Overwrite is allowed, so a newer choice replaces a restore already waiting.
        File.Copy(cheminZip, ObdatixPaths.CheminRestauration, true);
    }
}
