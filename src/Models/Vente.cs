/*
 * Entity for a sale, optionally linked to a client. It stores the VAT rate, the HT, VAT and TTC
 * amounts, the status, an optional due date, the lines and the payments.
 */
namespace Obdatix.App.Models;

using System.ComponentModel.DataAnnotations.Schema;

public class Vente
{
    public int Id { get; set; }
    public string Numero { get; set; } = string.Empty;
    public DateTime Date { get; set; } = DateTime.Now;
    public TypeVente Type { get; set; }
    public int? ClientId { get; set; }
    public Client? Client { get; set; }
    public decimal TauxTva { get; set; }
    public decimal MontantHT { get; set; }
    public decimal MontantTva { get; set; }
    public decimal MontantTTC { get; set; }
    public StatutVente Statut { get; set; }
    public DateTime? Echeance { get; set; }
    public ICollection<LigneVente> Lignes { get; set; } = new List<LigneVente>();
    public ICollection<PaiementVente> Paiements { get; set; } = new List<PaiementVente>();
    public string? Note { get; set; }

    /// <summary>
    /// Sum of the loaded payments, not stored; for example, payments of 300 and 200 give 500.
    /// </summary>
    [NotMapped] public decimal MontantPaye => Paiements.Sum(p => p.Montant);
}
