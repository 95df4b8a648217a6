namespace Obdatix.App.Services;

/// <summary>Salaire d'un employé pour un mois.</summary>
public class SalaireEmployeResume
{
    public int EmployeId { get; init; }
    public string Nom { get; init; } = string.Empty;
    public decimal SalaireMensuel { get; init; }
    public bool Actif { get; init; }
    /// <summary>Versements (salaire et avances) comptés sur ce mois.</summary>
    public decimal TotalPayeMois { get; init; }
    /// <summary>Salaire moins les versements du mois, jamais négatif.</summary>
    public decimal RestePayer { get; init; }
}
