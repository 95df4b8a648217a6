namespace Obdatix.App.Models;

/// <summary>
/// Un compte employé authentifié.
/// </summary>
public class Utilisateur
{
    public int Id { get; set; }
    public string Identifiant { get; set; } = string.Empty;
    /// <summary>
    /// Holds a hash, never the plain password.
    /// </summary>
    public string MotDePasseHash { get; set; } = string.Empty;
    public RoleUtilisateur Role { get; set; }
    /// <summary>
    /// UTC, unlike the local DateTime.Now used elsewhere.
    /// </summary>
    public DateTime DateCreation { get; set; } = DateTime.UtcNow;

    /// <summary>Version du CGU/Politique de confidentialité accepté, ex. "1.0".</summary>
    public string? ConsentementVersion { get; set; }

    /// <summary>Horodatage UTC de l'acceptation initiale ou du dernier renouvellement de version.</summary>
    public DateTime? ConsentementDateUtc { get; set; }
}
