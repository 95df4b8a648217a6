using System.Diagnostics;

namespace Obdatix.App.Services;

/// <summary>Ouvre un document généré avec le programme associé du poste.</summary>
public static class DocumentOuvert
{
    public static void Ouvrir(string chemin) => Process.Start(new ProcessStartInfo(chemin) { UseShellExecute = true });
}
