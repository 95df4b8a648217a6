namespace Obdatix.App.Models;

/// <summary>
/// Une écheance individuelle. Une balle peut en avoir 1 (unique) ou N
/// (solde fractionné). Chaque echeance a sa propre date et son propre montant,
/// son propre statut payé/non-payé.
/// </summary>
public class EcheancePaiement
{
    public int Id { get; set; }
    public int BalleId { get; set; }
    public Balle? Balle { get; set; }
    public DateTime DateEcheance { get; set; }
    /// <summary>
    /// Planned and paid amounts are separate, so a partial payment can leave EstPaye false.
    /// </summary>
    public decimal MontantPrevu { get; set; }
    public decimal MontantPaye { get; set; }
    public bool EstPaye { get; set; }
    /// <summary>
    /// Null while the instalment is unpaid.
    /// </summary>
    public DateTime? DatePaiement { get; set; }
}
