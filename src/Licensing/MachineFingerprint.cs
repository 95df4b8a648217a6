using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Obdatix.Licensing;

/// <summary>Empreinte de la machine : hachage stable de son identifiant système.</summary>
public static class MachineFingerprint
{
    /// <summary>32 caractères hexadécimaux ; InvalidOperationException si aucun identifiant n'est lisible.</summary>
    public static string Canonique()
    {
        var id = Identifiant();
        if (string.IsNullOrWhiteSpace(id))
            throw new InvalidOperationException("Identifiant de machine introuvable.");
        var hache = SHA256.HashData(Encoding.UTF8.GetBytes("obdatix|" + id.Trim().ToLowerInvariant()));
        return Convert.ToHexString(hache, 0, 16);
    }

    private static string? Identifiant()
    {
        // Windows : MachineGuid du registre ; ailleurs (tests) : /etc/machine-id.
        if (OperatingSystem.IsWindows())
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
        return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id") : null;
    }
}
