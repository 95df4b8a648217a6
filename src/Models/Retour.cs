/*
 * Entity for a quantity in metres returned against one sale line, with its date and optional
 * reason.
 */
namespace Obdatix.App.Models;

public class Retour
{
    public int Id { get; set; }
    public int LigneVenteId { get; set; }
    public LigneVente? LigneVente { get; set; }
    public double QuantiteMetres { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    public string? Motif { get; set; }
}
