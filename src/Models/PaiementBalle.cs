/*
 * Entity for one payment made on a bale; Balle.MontantPaye sums these amounts.
 */
namespace Obdatix.App.Models;

public class PaiementBalle
{
    public int Id { get; set; }
    public int BalleId { get; set; }
    public Balle? Balle { get; set; }
    public decimal Montant { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    public string? Note { get; set; }
}
