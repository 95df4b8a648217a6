using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Relevé d'un client : ses ventes avec le payé et le reste, ses paiements, les totaux.</summary>
public class ReleveClient
{
    public Client Client { get; init; } = null!;
    public List<LigneReleve> Ventes { get; init; } = [];
    public List<PaiementVente> Paiements { get; init; } = [];
    public decimal TotalVentes { get; init; }
    public decimal TotalPaye { get; init; }
    public decimal TotalReste { get; init; }
}

/// <summary>Une vente du relevé.</summary>
public class LigneReleve
{
    public int VenteId { get; init; }
    public string Numero { get; init; } = string.Empty;
    public DateTime Date { get; init; }
    public decimal MontantTTC { get; init; }
    public decimal MontantPaye { get; init; }
    public decimal Reste { get; init; }
}
