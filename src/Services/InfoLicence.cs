namespace Obdatix.App.Services;

/// <summary>Ce que dit la licence enregistrée.</summary>
public class InfoLicence
{
    public bool Perpetuelle { get; init; }
    public DateTime? Expiration { get; init; }
    public string? Formule { get; init; }
}
