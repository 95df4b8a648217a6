namespace Obdatix.App.Services;

/// <summary>Critères de filtrage des historiques de ventes.</summary>
public class VenteFiltre
{
    public int? ClientId { get; set; }
    public int? ReferenceId { get; set; }
    /// <summary>
    /// Both dates are optional; either side of the range may be left open.
    /// </summary>
    public DateTime? Du { get; set; }
    public DateTime? Au { get; set; }
}
