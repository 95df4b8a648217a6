using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Gestion des employés, du solde à payer et du journal des versements.</summary>
public interface ISalaireService
{
    /// <summary>Résumé des salaires pour le mois demandé.</summary>
    Task<List<SalaireEmployeResume>> GetResumeMoisAsync(int annee, int mois);
    /// <summary>
    /// The monthly salary is given as a decimal amount.
    /// </summary>
    Task AjouterEmployeAsync(string nom, decimal salaireMensuel);
    /// <summary>
    /// Changes the monthly salary of an existing employee.
    /// </summary>
    Task ModifierSalaireAsync(int employeId, decimal salaireMensuel);

    /// <summary>
    /// Sets the employee active or inactive.
    /// </summary>
    Task DefinirActifAsync(int employeId, bool actif);
    /// <summary>
    /// The year and month name the pay period the payment counts toward, not the date it was
    /// entered.
    /// </summary>
    Task EnregistrerVersementAsync(int employeId, TypePaiementSalaire type, decimal montant, int annee, int mois,
        string? note);
}
