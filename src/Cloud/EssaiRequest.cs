/*
 * Trial request sent to the cloud on first launch, or queued if sending fails; Langue defaults to
 * fr and the optional fields may be null.
 */
namespace Obdatix.Cloud.Contracts;

/// <summary>Demande d'essai envoyée au cloud.</summary>
public class EssaiRequest
{
    public string Empreinte { get; set; } = string.Empty;
    public string Societe { get; set; } = string.Empty;
    public string Telephone { get; set; } = string.Empty;
    public string? Nom { get; set; }
    public string? Email { get; set; }
    public string? VersionApp { get; set; }
    public string Langue { get; set; } = "fr";
}
