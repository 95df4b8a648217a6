/*
 * Checks licence keys against this machine's fingerprint and today's date, and stores an accepted
 * key as plain text in the data directory. Every read of the stored key verifies it again, so
 * activation state, plan details and the employee account limit all come from one fresh check, and
 * an expired or foreign key counts as absent.
 */
using System.IO;
using Obdatix.App.Data;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Empreinte de la machine, vérification et enregistrement de la clé de licence (dans DataDirectory).</summary>
public class LicenseService : ILicenseService
{
    /// <summary>Comptes employés permis sans licence (essai).</summary>
    public const int ComptesSansLicence = 2;

    private static string Chemin => Path.Combine(ObdatixPaths.DataDirectory, "licence.lic");

    public string EmpreinteCanonique() => MachineFingerprint.Canonique();

    /// <summary>
    /// The fingerprint is cut into groups of four joined by dashes, so ABCDEFGHIJ becomes
    /// ABCD-EFGH-IJ.
    /// </summary>
    public string EmpreinteFormatee() => string.Join("-", EmpreinteCanonique().Chunk(4).Select(g => new string(g)));

    public (bool CleValide, string Message) VerifierCle(string cleLicence)
    {
        var (_, refus) = Verifier(cleLicence);
        // Each known refusal gets its own message key; any other refusal value falls back to the
        // malformed message.
        return (refus == RefusLicence.Aucun, Lang.Get(refus switch
        {
            RefusLicence.Aucun => "Lic_Valide",
            RefusLicence.AutreMachine => "Lic_AutreMachine",
            RefusLicence.Expiree => "Lic_Expiree",
            RefusLicence.Signature => "Lic_Signature",
            _ => "Lic_Malformee",
        }));
    }

    public (bool CleValide, string Message) Activer(string cleLicence)
    {
        var resultat = VerifierCle(cleLicence);
        // Only a valid key is written, trimmed, replacing any earlier file; a refused key leaves
        // the stored licence unchanged.
        if (resultat.CleValide) File.WriteAllText(Chemin, cleLicence.Trim());
        return resultat;
    }

    public bool EstActivee() => LicenceEnregistree() is not null;

    public string? CleBruteEnregistree() => File.Exists(Chemin) ? File.ReadAllText(Chemin) : null;

    /// <summary>
    /// Without a valid stored key every field keeps its default, so Perpetuelle is false and
    /// Expiration is null.
    /// </summary>
    public InfoLicence InfosLicence() => LicenceEnregistree() is { } l
        ? new InfoLicence { Perpetuelle = l.Expiration is null, Expiration = l.Expiration, Formule = l.Formule }
        : new InfoLicence();

    /// <summary>
    /// Falls back to the trial limit of two accounts when no stored key passes verification.
    /// </summary>
    public int ComptesEmployesMax() => LicenceEnregistree()?.ComptesEmployes ?? ComptesSansLicence;

    /// <summary>La clé enregistrée, vérifiée à nouveau ; null si absente ou refusée.</summary>
    private Licence? LicenceEnregistree() => CleBruteEnregistree() is { } cle ? Verifier(cle).Licence : null;

    private static (Licence? Licence, RefusLicence Refus) Verifier(string cle)
    {
        // Sans identifiant lisible, aucune clé ne correspond à cette machine.
        string? empreinte;
        try { empreinte = MachineFingerprint.Canonique(); } catch (InvalidOperationException) { empreinte = null; }
        return CleLicence.Verifier(cle, empreinte, DateTime.Today);
    }
}
