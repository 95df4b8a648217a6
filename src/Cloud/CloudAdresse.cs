namespace Obdatix.Cloud.Contracts;

/// <summary>Adresse du cloud : variable d'environnement OBDATIX_CLOUD_URL, sinon http://127.0.0.1:5080/ (le service de remplacement).</summary>
public static class CloudAdresse
{
    public static Uri Base { get; } = new((Environment.GetEnvironmentVariable("OBDATIX_CLOUD_URL") is { Length: > 0 } u
        ? u.TrimEnd('/') : "http://127.0.0.1:5080") + "/");
}
