/*
 * Exercises LicenseService's refusal paths and the EssaiService trial countdown. CleSignatureBidon
 * builds a key from the base64 JSON of a Licence, a dot, and a base64 signature part that no real
 * signer produced. Varying only the fingerprint and expiration reaches each refusal reason in
 * turn. The trial test rewrites essai.txt in ObdatixPaths.DataDirectory to move the start date
 * back.
 */
using System.Text.Json;
using Obdatix.App.Data;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

public class LicenceTests
{
    /// <summary>Une clé à la signature quelconque : aucune clé valide n'est fabriquée.</summary>
    internal static string CleSignatureBidon(string empreinte, DateTime? expiration)
        => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(new Licence(empreinte, "annuel", expiration, 5)))
           + "." + Convert.ToBase64String(new byte[64]);

    [Fact]
    public void Une_cle_est_refusee_pour_chaque_raison()
    {
        var service = new LicenseService();
        var ici = service.EmpreinteCanonique();
        // Text that is not in key form is refused as malformed before anything else is checked.
        Assert.Equal((false, Lang.Get("Lic_Malformee")), service.VerifierCle("pas une clé"));
        // The signature is bogus, yet the reason is the machine mismatch, so the fingerprint is
        // checked before the signature.
        Assert.Equal((false, Lang.Get("Lic_AutreMachine")), service.VerifierCle(CleSignatureBidon("0123456789ABCDEF", DateTime.Today.AddYears(1))));
        // Likewise expiry: this machine's fingerprint with yesterday's date gives Lic_Expiree, not
        // a signature error.
        Assert.Equal((false, Lang.Get("Lic_Expiree")), service.VerifierCle(CleSignatureBidon(ici, DateTime.Today.AddDays(-1))));
        // With a matching fingerprint and no expiration, the signature is the only check left to
        // fail; Activer returns the same (ok, message) pair as VerifierCle.
        Assert.Equal((false, Lang.Get("Lic_Signature")), service.Activer(CleSignatureBidon(ici, null)));
        // A refused activation stores nothing and leaves the employee account cap at its
        // unlicensed value.
        Assert.False(service.EstActivee());
        Assert.Null(service.CleBruteEnregistree());
        Assert.Equal(LicenseService.ComptesSansLicence, service.ComptesEmployesMax());
    }

    [Fact]
    public void L_essai_compte_ses_jours_puis_se_termine()
    {
        var essai = new EssaiService();
        // The trial is read from the data directory that TestDb's module initializer points at a
        // fresh temp folder for the test run.
        Assert.False(essai.Etat().Demarre);
        essai.Demarrer();
        var etat = essai.Etat();
        Assert.Equal((true, EssaiService.DureeJours, false), (etat.Demarre, etat.JoursRestants, etat.Termine));

        // Writing a start date exactly DureeJours days back, as yyyy-MM-dd, leaves 0 days and
        // marks the trial finished.
        var debut = DateTime.Today.AddDays(-EssaiService.DureeJours).ToString("yyyy-MM-dd");
        File.WriteAllText(Path.Combine(ObdatixPaths.DataDirectory, "essai.txt"), debut);
        etat = essai.Etat();
        Assert.Equal((0, true), (etat.JoursRestants, etat.Termine));
    }
}
