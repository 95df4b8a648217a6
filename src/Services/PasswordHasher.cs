/*
 * Hashes passwords with PBKDF2-SHA256 and a random 16-byte salt into a 32-byte hash, stored as
 * three dot-separated parts.
 */
using System.Security.Cryptography;

namespace Obdatix.App.Services;

/// <summary>Empreinte salée des mots de passe (PBKDF2-SHA256), stockée sous la forme "itérations.sel.empreinte".</summary>
public static class PasswordHasher
{
    private const int Iterations = 100_000;

    public static string Hacher(string motDePasse)
    {
        var sel = RandomNumberGenerator.GetBytes(16);
        var empreinte = Rfc2898DeriveBytes.Pbkdf2(motDePasse, sel, Iterations, HashAlgorithmName.SHA256, 32);
        return $"{Iterations}.{Convert.ToBase64String(sel)}.{Convert.ToBase64String(empreinte)}";
    }

    /// <summary>Un hash mal formé ne correspond à aucun mot de passe.</summary>
    public static bool Verifier(string motDePasse, string hash)
    {
        var parties = hash.Split('.');
        // Iteration count and hash length come from the stored string, so hashes made with other
        // counts still verify.
        if (parties.Length != 3 || !int.TryParse(parties[0], out var iterations)) return false;
        try
        {
            var attendu = Convert.FromBase64String(parties[2]);
            var calcule = Rfc2898DeriveBytes.Pbkdf2(motDePasse, Convert.FromBase64String(parties[1]),
                iterations, HashAlgorithmName.SHA256, attendu.Length);
            // FixedTimeEquals takes the same time wherever the first differing byte lies.
            return CryptographicOperations.FixedTimeEquals(calcule, attendu);
        }
        catch (FormatException) { return false; }
    }
}
