/*
 * Declares cash operations: read the balance, fetch one day's journal, and record a manual entry
 * or exit.
 */
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Solde et journal de caisse.</summary>
public interface ICaisseService
{
    Task<decimal> GetSoldeAsync();
    Task<List<MouvementCaisse>> GetJournalAsync(DateTime jour);
    Task AjouterManuelAsync(SensCaisse sens, decimal montant, string libelle);
}
