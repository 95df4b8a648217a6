namespace Obdatix.App.Models;

public class MouvementCaisse
{
    public int Id { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    /// <summary>
    /// The amount carries no sign; Sens says whether money comes in or goes out.
    /// </summary>
    public SensCaisse Sens { get; set; }
    public decimal Montant { get; set; }
    public string Libelle { get; set; } = string.Empty;
    public CategorieCaisse Categorie { get; set; }
    /// <summary>
    /// Optional links to the sale, bale or employee behind the movement.
    /// </summary>
    public int? VenteId { get; set; }
    public int? BalleId { get; set; }
    /// <summary>Renseigné pour une sortie de caisse liée à un employé.</summary>
    public int? EmployeId { get; set; }
}
