using System.IO;
using System.IO.Compression;
using Microsoft.Data.Sqlite;

namespace Obdatix.App.Data;

/// <summary>
/// Dossiers de l'application : les données sous le dossier local de l'utilisateur, les photos dessous.
/// </summary>
public static class ObdatixPaths
{
    private static string? _dataDirectory;

    /// <summary>Dossier des données (base, réglages, licence), créé au premier usage.</summary>
    public static string DataDirectory
    {
        get => Dossier(_dataDirectory ??= Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obdatix"));
        set => _dataDirectory = value;
    }

    /// <summary>Photos des références et des couleurs, copiées ici.</summary>
    public static string PhotosDirectory => Dossier(Path.Combine(DataDirectory, "photos"));

    /// <summary>Fichier SQLite de la boutique.</summary>
    public static string CheminBase => Path.Combine(DataDirectory, "obdatix.db");

    /// <summary>Sauvegarde en attente de restauration (ZIP vérifié par SauvegardeService).</summary>
    public static string CheminRestauration => Path.Combine(DataDirectory, "restauration.zip");

    /// <summary>Noms de la base et du dossier des photos dans le ZIP de sauvegarde.</summary>
    public const string EntreeBaseZip = "obdatix.db";
    public const string DossierPhotosZip = "photos/";

    /// <summary>
    /// À appeler au démarrage, avant d'ouvrir la base : s'il y a une restauration en attente, remplace la base
    /// par celle du ZIP, y remet les photos, puis supprime le ZIP en attente.
    /// </summary>
    public static void AppliquerRestaurationEnAttente()
    {
        if (!File.Exists(CheminRestauration)) return;
        SqliteConnection.ClearAllPools();
        using (var zip = ZipFile.OpenRead(CheminRestauration))
        {
            foreach (var suffixe in new[] { "-wal", "-shm" }) File.Delete(CheminBase + suffixe);
            zip.GetEntry(EntreeBaseZip)!.ExtractToFile(CheminBase, true);
            var photos = PhotosDirectory;
            foreach (var entree in zip.Entries.Where(e => e.FullName.StartsWith(DossierPhotosZip) && e.Name != ""))
            {
                var cible = Path.Combine(photos, entree.FullName[DossierPhotosZip.Length..]);
                Directory.CreateDirectory(Path.GetDirectoryName(cible)!);
                entree.ExtractToFile(cible, true);
            }
        }
        File.Delete(CheminRestauration);
    }

    private static string Dossier(string chemin)
    {
        Directory.CreateDirectory(chemin);
        return chemin;
    }
}
