/*
 * Entity for a received bale of goods, linked to one reference and one supplier. It holds the
 * purchase total, the down payment, scheduled instalments, recorded payments and the gammes it
 * contains.
 */
namespace Obdatix.App.Models;

using System.ComponentModel.DataAnnotations.Schema;

public class Balle
{
    public int Id { get; set; }
    public string CodeBalle { get; set; } = string.Empty;
    public int ReferenceId { get; set; }
    public Reference? Reference { get; set; }
    public int FournisseurId { get; set; }
    public Fournisseur? Fournisseur { get; set; }
    public DateTime DateReception { get; set; } = DateTime.Now;
    public string? Note { get; set; }
    public decimal MontantTotalAchat { get; set; }
    public decimal Acompte { get; set; }
    public ICollection<EcheancePaiement> Echeances { get; set; } = new List<EcheancePaiement>();
    public ICollection<PaiementBalle> Paiements { get; set; } = new List<PaiementBalle>();
    // Navigation (gamme → couleurs → rouleaux)
    public ICollection<Gamme> Gammes { get; set; } = new List<Gamme>();

    /// <summary>
    /// Adds the down payment to every payment in Paiements. It is computed in memory and not
    /// stored, so it only counts payments that are loaded.
    /// </summary>
    [NotMapped] public decimal MontantPaye => Acompte + Paiements.Sum(p => p.Montant);
    /// <summary>
    /// Example: total 1000, down payment 200 and payments of 300 give paid 500 and remaining 500.
    /// The value goes negative when payments exceed the total.
    /// </summary>
    [NotMapped] public decimal ResteDu => MontantTotalAchat - MontantPaye;
}
