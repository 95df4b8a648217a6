namespace Obdatix.App.Services;

/// <summary>Sauvegarde et restauration des données.</summary>
public interface ISauvegardeService
{
    /// <summary>Exporte les données dans le ZIP indiqué ; renvoie ce chemin.</summary>
    Task<string> ExporterAsync(string cheminZip);

    /// <summary>Prépare la restauration depuis le ZIP indiqué.</summary>
    void PreparerRestauration(string cheminZip);
}
