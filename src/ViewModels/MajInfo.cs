namespace Obdatix.App.ViewModels;

/// <summary>Mise à jour proposée par le cloud.</summary>
public class MajInfo
{
    public string Version { get; init; } = string.Empty;
    /// <summary>Adresse de téléchargement de l'installateur.</summary>
    public string Url { get; init; } = string.Empty;
    public string Sha256 { get; init; } = string.Empty;
    public string? Notes { get; init; }
}
