namespace Obdatix.App.Services;

/// <summary>
/// Empreinte de machine + vérification des clés de licence.
/// </summary>
public interface ILicenseService
{
    /// <summary>Empreinte canonique de la machine.</summary>
    string EmpreinteCanonique();

    /// <summary>Empreinte formatée pour l'affichage.</summary>
    string EmpreinteFormatee();

    /// <summary>
    /// Si <c>true</c>, une licence valide est enregistrée — l'application est déverrouillée.
    /// </summary>
    bool EstActivee();

    /// <summary>
    /// Active l'application avec une clé de licence fournie par l'utilisateur.
    /// </summary>
    /// <param name="cleLicence">Clé de licence signée.</param>
    /// <returns>CleValide=true + Message OK ; CleValide=false + raison sinon.</returns>
    (bool CleValide, string Message) Activer(string cleLicence);

    /// <summary>
    /// Vérifie une clé sans l'enregistrer.
    /// </summary>
    /// <param name="cleLicence">Clé de licence signée envoyée par l'utilisateur.</param>
    /// <returns>Tuple avec succès/échec + message de raison.</returns>
    (bool CleValide, string Message) VerifierCle(string cleLicence);

    /// <summary>
    /// Infos de la licence en cours.
    /// </summary>
    InfoLicence InfosLicence();

    /// <summary>Clé brute enregistrée (null si non activée).</summary>
    string? CleBruteEnregistree();

    /// <summary>
    /// Maximum de comptes employés autorisés par licence.
    /// </summary>
    int ComptesEmployesMax();
}
