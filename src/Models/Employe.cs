namespace Obdatix.App.Models;

/// <summary>
/// Un membre du personnel rémunéré par la boutique,
/// avec l'historique de ses versements.
/// </summary>
public class Employe
{
    public int Id { get; set; }
    public string Nom { get; set; } = string.Empty;
    /// <summary>
    /// Monthly amount; the actual payments live in Paiements and may differ from it.
    /// </summary>
    public decimal SalaireMensuel { get; set; }
    /// <summary>
    /// Inactive staff keep their payment history.
    /// </summary>
    public bool Actif { get; set; } = true;
    public DateTime DateEmbauche { get; set; } = DateTime.Now;
    public List<PaiementSalaire> Paiements { get; set; } = new();
}
