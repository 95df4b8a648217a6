/*
 * Declares supplier records: list them all, add one and get a Fournisseur back, or update an
 * existing one.
 */
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Gestion des fiches fournisseurs.</summary>
public interface IFournisseurService
{
    Task<List<Fournisseur>> GetFournisseursAsync();
    Task<Fournisseur> AjouterFournisseurAsync(Fournisseur fournisseur);
    Task MettreAJourFournisseurAsync(Fournisseur fournisseur);
}
