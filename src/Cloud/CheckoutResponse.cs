namespace Obdatix.Cloud.Contracts;

/// <summary>Réponse du cloud à une demande de paiement.</summary>
public class CheckoutResponse
{
    public string CheckoutUrl { get; set; } = string.Empty;
}
