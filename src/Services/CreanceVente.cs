/*
 * Read-only snapshot of one sale still owing, built by the receivables list. Reste is TTC minus
 * paid, and EnRetard is true when the due date is before today.
 */
namespace Obdatix.App.Services;

/// <summary>Une vente qui reste à payer (créance client).</summary>
public class CreanceVente
{
    public int VenteId { get; init; }
    public string Numero { get; init; } = string.Empty;
    public DateTime Date { get; init; }
    public int? ClientId { get; init; }
    public string ClientNom { get; init; } = string.Empty;
    public decimal MontantTTC { get; init; }
    public decimal MontantPaye { get; init; }
    public decimal Reste { get; init; }
    public DateTime? Echeance { get; init; }
    public bool EnRetard { get; init; }
}
