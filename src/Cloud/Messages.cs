namespace Obdatix.Cloud.Contracts;

/// <summary>Signal de vie d'une installation.</summary>
public class HeartbeatRequest
{
    public Guid InstallationId { get; set; }
    public string? VersionApp { get; set; }
}

/// <summary>Demande de paiement d'une formule pour une empreinte.</summary>
public class CheckoutRequest
{
    public string Empreinte { get; set; } = string.Empty;
    public string Formule { get; set; } = string.Empty;
    public string Methode { get; set; } = string.Empty;
}

/// <summary>Licence produite par le cloud une fois le paiement abouti.</summary>
public class LicenceResponse
{
    public string Cle { get; set; } = string.Empty;
}

/// <summary>Dernière version publiée ; Url absolue ou relative à l'adresse du cloud.</summary>
public class VersionManifest
{
    public string Version { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string Sha256 { get; set; } = string.Empty;
    public string? Notes { get; set; }
}
