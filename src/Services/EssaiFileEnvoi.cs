using System.IO;
using System.Text.Json;
using Obdatix.App.Data;
using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Services;

/// <summary>File des demandes d'essai pas encore envoyées (fichier JSON dans DataDirectory).</summary>
public class EssaiFileEnvoi
{
    // La file est lue et écrite depuis l'interface et depuis le cycle de synchronisation.
    private static readonly object Verrou = new();

    private static string Chemin => Path.Combine(ObdatixPaths.DataDirectory, "essais-en-attente.json");

    public void Ajouter(EssaiRequest demande)
    {
        lock (Verrou) Ecrire([.. Lister(), demande]);
    }

    public List<EssaiRequest> Lister()
    {
        lock (Verrou)
            return File.Exists(Chemin) ? JsonSerializer.Deserialize<List<EssaiRequest>>(File.ReadAllText(Chemin)) ?? [] : [];
    }

    /// <summary>Retire la demande (comparée sur son contenu).</summary>
    public void Retirer(EssaiRequest demande)
    {
        var json = JsonSerializer.Serialize(demande);
        lock (Verrou)
        {
            var liste = Lister();
            var index = liste.FindIndex(d => JsonSerializer.Serialize(d) == json);
            if (index < 0) return;
            liste.RemoveAt(index);
            Ecrire(liste);
        }
    }

    private static void Ecrire(List<EssaiRequest> liste) => File.WriteAllText(Chemin, JsonSerializer.Serialize(liste));
}
