/*
 * Entity for one payment received on a sale; Vente.MontantPaye sums these amounts.
 */
namespace Obdatix.App.Models;

public class PaiementVente
{
    public int Id { get; set; }
    public int VenteId { get; set; }
    public Vente? Vente { get; set; }
    public decimal Montant { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    public string? Note { get; set; }
}
