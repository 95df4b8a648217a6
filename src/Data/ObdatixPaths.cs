using System.IO;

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

    private static string Dossier(string chemin)
    {
        Directory.CreateDirectory(chemin);
        return chemin;
    }
}
