namespace Obdatix.App.Services;

/// <summary>Salaire d'un employé pour un mois.</summary>
public class SalaireEmployeResume
{
}
