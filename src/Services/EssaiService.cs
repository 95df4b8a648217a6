using System.Globalization;
using System.IO;
using Obdatix.App.Data;

namespace Obdatix.App.Services;

/// <summary>Essai d'une durée fixe, à partir du jour de la demande d'essai (date gardée dans DataDirectory).</summary>
public class EssaiService : IEssaiService
{
    public const int DureeJours = 15;

    private static string Chemin => Path.Combine(ObdatixPaths.DataDirectory, "essai.txt");

    /// <summary>Enregistre aujourd'hui comme début de l'essai, s'il n'a pas déjà commencé.</summary>
    public void Demarrer()
    {
        if (!File.Exists(Chemin)) File.WriteAllText(Chemin, DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }

    public InfoEssai Etat()
    {
        if (!File.Exists(Chemin)) return new InfoEssai { JoursRestants = DureeJours };
        var debut = DateTime.ParseExact(File.ReadAllText(Chemin).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        var restants = Math.Clamp((debut.AddDays(DureeJours) - DateTime.Today).Days, 0, DureeJours);
        return new InfoEssai { Demarre = true, JoursRestants = restants, Termine = restants == 0 };
    }
}
