/*
 * Entity recording one stock movement in metres, with its type, optional reason and date. It can
 * be tied to a colour, a roll, both or neither.
 */
namespace Obdatix.App.Models;

public class MouvementStock
{
    public int Id { get; set; }
    public int? CouleurId { get; set; }
    public Couleur? Couleur { get; set; }
    public int? RouleauId { get; set; }
    public Rouleau? Rouleau { get; set; }
    public TypeMouvement Type { get; set; }
    public double QuantiteMetres { get; set; }
    public string? Motif { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
}
