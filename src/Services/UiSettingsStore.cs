using System.IO;
using System.Text.Json;
using Obdatix.App.Data;

namespace Obdatix.App.Services;

/// <summary>Réglages d'interface persistés localement (État de la sidebar, etc.).</summary>
public static class UiSettingsStore
{
    /// <summary>
    /// The settings file sits next to the application data, under ObdatixPaths.DataDirectory.
    /// </summary>
    private static readonly string Chemin = Path.Combine(ObdatixPaths.DataDirectory, "ui.json");

    /// <summary>
    /// This loads once, on first use of the class; Enregistrer writes this same instance back.
    /// </summary>
    public static UiSettings Courant { get; private set; } = Charger();

    /// <summary>Identifiant d'installation de CE poste, créé au premier besoin et conservé dans
    /// les réglages. Pas un secret.</summary>
    public static Guid ObtenirInstallationId()
    {
        if (Courant.InstallationId is { } id) return id;
        // The id is saved at once, so it stays the same across restarts unless the save fails.
        id = Guid.NewGuid();
        Courant.InstallationId = id;
        Enregistrer();
        return id;
    }

    private static UiSettings Charger()
    {
        try
        {
            if (File.Exists(Chemin))
            {
                var json = File.ReadAllText(Chemin);
                // A JSON "null" also falls back to defaults.
                return JsonSerializer.Deserialize<UiSettings>(json) ?? new UiSettings();
            }
        }
        catch
        {
            // Fichier endommagé: on repart sur les valeurs par défaut.
        }
        return new UiSettings();
    }

    public static void Enregistrer()
    {
        try
        {
            var json = JsonSerializer.Serialize(Courant, new JsonSerializerOptions { WriteIndented = true });
            // A failed write is swallowed, so in-memory changes can be lost without notice.
            File.WriteAllText(Chemin, json);
        }
        catch
        {
            // Persistance best-effort: pas d'erreur remontée en usage normal.
        }
    }
}
