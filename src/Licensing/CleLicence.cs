using System.Security.Cryptography;
using System.Text.Json;

namespace Obdatix.Licensing;

/// <summary>Contenu d'une clé : l'empreinte liée, la formule, l'expiration (aucune à vie), les comptes employés.</summary>
public sealed record Licence(string Empreinte, string Formule, DateTime? Expiration, int ComptesEmployes);

public enum RefusLicence { Aucun, Malformee, AutreMachine, Expiree, Signature }

/// <summary>
/// Clé de licence : base64(JSON de <see cref="Licence"/>) "." base64(signature ECDSA P-256, SHA-256, IEEE P1363).
/// Seule la clé publique est ici ; la clé privée n'est pas dans le projet.
/// </summary>
public static class CleLicence
{
    private const string ClePublique =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEos+uPZ9ORmEpW6AASTzJLjUk0a+8N+TcKFs5s39FDUW5+sj4ZTRsYEB4q4hPJT05J0jBhxm2P6DyJrjP5LYGOg==";

    /// <summary>Vérifie dans l'ordre : lisible, cette machine, non expirée, signature.</summary>
    public static (Licence? Licence, RefusLicence Refus) Verifier(string cle, string? empreinte, DateTime aujourdhui)
    {
        Licence? licence;
        byte[] donnees, signature;
        try
        {
            var parties = cle.Trim().Split('.');
            if (parties.Length != 2) return (null, RefusLicence.Malformee);
            donnees = Convert.FromBase64String(parties[0]);
            signature = Convert.FromBase64String(parties[1]);
            licence = JsonSerializer.Deserialize<Licence>(donnees);
        }
        catch (Exception e) when (e is FormatException or JsonException) { return (null, RefusLicence.Malformee); }
        if (licence is null || string.IsNullOrEmpty(licence.Empreinte)) return (null, RefusLicence.Malformee);
        if (!string.Equals(licence.Empreinte, empreinte, StringComparison.OrdinalIgnoreCase)) return (null, RefusLicence.AutreMachine);
        if (licence.Expiration is { } fin && fin.Date < aujourdhui.Date) return (null, RefusLicence.Expiree);

        using var ecdsa = ECDsa.Create();
        ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(ClePublique), out _);
        return ecdsa.VerifyData(donnees, signature, HashAlgorithmName.SHA256)
            ? (licence, RefusLicence.Aucun) : (null, RefusLicence.Signature);
    }
}
