/*
 * Declares the account and session contract. Four properties expose the current user and role
 * checks. Async methods create, restore, sign in, reset, list and remove accounts, and the
 * employee methods take a numeric id.
 */
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Comptes utilisateurs, connexion et session.</summary>
public interface IAuthService
{
    Utilisateur? UtilisateurCourant { get; }
    bool EstConnecte { get; }
    bool EstPatron { get; }
    bool EstEmploye { get; }

    Task<bool> CompteExisteAsync();
    Task<bool> RestaurerSessionAsync();
    /// <summary>
    /// Without a role argument, the account is created as Patron, and the consent version stays
    /// null unless one is passed.
    /// </summary>
    Task CreerCompteAsync(string identifiant, string motDePasse,
        RoleUtilisateur role = RoleUtilisateur.Patron, string? consentementVersion = null);
    Task<(bool, string)> ConnexionAsync(string identifiant, string motDePasse);
    /// <summary>
    /// This reset finds the account by identifiant, whereas the employee reset takes an id.
    /// </summary>
    Task<(bool, string)> ReinitialiserMotDePasseAsync(string identifiant, string nouveauMotDePasse);
    void Deconnecter();
    Task<IReadOnlyList<Utilisateur>> ListerComptesAsync();
    Task<IReadOnlyList<Utilisateur>> ListerEmployesAsync();
    Task<(bool, string)> CreerEmployeAsync(string identifiant, string motDePasse);
    Task<(bool, string)> ReinitialiserMotDePasseEmployeAsync(int id, string nouveauMotDePasse);
    Task SupprimerEmployeAsync(int id);
}
