namespace Obdatix.App.Models;

/// <summary>
/// Un versement de salaire à un employé :
/// permet de tracer des versements mensuels, partiels, exceptionnels ou manuels.
/// </summary>
public class PaiementSalaire
{
    public int Id { get; set; }
    public int EmployeId { get; set; }
    public Employe? Employe { get; set; }
    public decimal Montant { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    /// <summary>
    /// Salary payment or advance.
    /// </summary>
    public TypePaiementSalaire Type { get; set; }
    /// <summary>Période couverte (pour un versement mensuel) ; 0/0 pour un versement exceptionnel.</summary>
    public int PeriodeAnnee { get; set; }
    public int PeriodeMois { get; set; }
    public string? Note { get; set; }
}
