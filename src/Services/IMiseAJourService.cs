using Obdatix.App.ViewModels;

namespace Obdatix.App.Services;

/// <summary>Vérifie, télécharge et installe les mises à jour de Obdatix Suite.</summary>
public interface IMiseAJourService
{
    /// <summary>Une version plus récente est-elle disponible ?</summary>
    Task<MajInfo> VerifierAsync(CancellationToken ct = default);

    /// <summary>Télécharge l'installateur et renvoie son chemin une fois vérifié.</summary>
    Task<string> TelechargerEtVerifierAsync(MajInfo maj, IProgress<double> progression,
        CancellationToken ct = default);

    /// <summary>Lance l'installateur puis ferme l'application.</summary>
    void LancerInstallateurEtQuitter(string cheminExe);
}
