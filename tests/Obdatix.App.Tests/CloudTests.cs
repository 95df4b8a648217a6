/*
 * Tests the cloud clients against an in-process handler that answers by path or throws as if
 * unreachable. It covers trial requests queued offline and resent by sync, update downloads
 * checked against the manifest SHA-256, and payment polling that does not activate a licence.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using Obdatix.App.Services;
using Obdatix.App.ViewModels;
using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Tests;

public class CloudTests
{
    /// <summary>Un cloud simulé : répond selon la route, ou est injoignable.</summary>
    private sealed class Cloud : HttpMessageHandler
    {
        /// <summary>
        /// When false, each request throws before it is recorded.
        /// </summary>
        public bool EnLigne = true;
        /// <summary>
        /// Paths of the requests that got through, in order.
        /// </summary>
        public List<string> Recus = [];
        public Func<HttpRequestMessage, HttpResponseMessage> Reponse = _ => new(HttpStatusCode.OK);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage requete, CancellationToken ct)
        {
            if (!EnLigne) throw new HttpRequestException("injoignable");
            Recus.Add(requete.RequestUri!.AbsolutePath);
            return Task.FromResult(Reponse(requete));
        }

        public HttpClient Client() => new(this) { BaseAddress = new Uri("http://cloud.test/") };
    }

    [Fact]
    public async Task Une_demande_d_essai_part_ou_attend_le_retour_du_cloud()
    {
        var cloud = new Cloud();
        var client = new EssaiCloudClient(cloud.Client());
        var demande = new EssaiRequest { Empreinte = "E1", Societe = "Tissus", Telephone = "0555" };
        Assert.True(await client.EnvoyerAsync(demande));

        cloud.EnLigne = false;
        var file = new EssaiFileEnvoi();
        var sync = new SyncService(client, file);
        // Offline, the send returns false and the test queues the request itself; the offline sync
        // leaves it queued.
        if (!await client.EnvoyerAsync(demande)) file.Ajouter(demande);
        await sync.SynchroniserAsync();
        Assert.Single(file.Lister());

        cloud.EnLigne = true;
        await sync.SynchroniserAsync();
        Assert.Empty(file.Lister());
        // The first path is the direct send. The offline sync recorded nothing because it threw,
        // and the online sync sent a heartbeat, then resent the trial.
        Assert.Equal(["/api/essais", "/api/heartbeat", "/api/essais"], cloud.Recus);
    }

    [Fact]
    public async Task Une_mise_a_jour_est_trouvee_telechargee_et_verifiee()
    {
        byte[] installateur = [1, 2, 3, 4, 5];
        var manifeste = new VersionManifest { Version = "99.0.0", Url = "fichiers/setup-test.exe", Sha256 = Convert.ToHexString(SHA256.HashData(installateur)) };
        var cloud = new Cloud
        {
            Reponse = r => r.RequestUri!.AbsolutePath == "/api/version"
                ? new(HttpStatusCode.OK) { Content = JsonContent.Create(manifeste) }
                : new(HttpStatusCode.OK) { Content = new ByteArrayContent(installateur) },
        };
        var service = new MiseAJourService(cloud.Client(), () => { });

        var maj = await service.VerifierAsync();
        // The manifest's relative Url is resolved against the base address.
        Assert.Equal("http://cloud.test/fichiers/setup-test.exe", maj.Url);
        var releve = Faux<IProgress<double>>.Creer();
        var chemin = await service.TelechargerEtVerifierAsync(maj, releve.Objet);
        Assert.Equal(installateur, File.ReadAllBytes(chemin));
        // Progress runs from 0 to 1.
        Assert.Equal(("Report(0)", "Report(1)"), (releve.Appels[0], releve.Appels[^1]));

        // Sixty-four zeros cannot match the bytes, so verification throws and the downloaded file
        // is deleted.
        var alteree = new MajInfo { Version = maj.Version, Url = maj.Url, Sha256 = new string('0', 64) };
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.TelechargerEtVerifierAsync(alteree, releve.Objet));
        Assert.False(File.Exists(chemin));

        // The handler reads this same manifest, so the next check sees version 0.9.0 and finds no
        // update.
        manifeste.Version = "0.9.0";
        Assert.Null(await service.VerifierAsync());
    }

    [Fact]
    public async Task Le_sondage_du_paiement_n_obtient_pas_de_licence()
    {
        var licence = new LicenseService();
        // While null, the licence path answers 404; once set, it returns this key.
        var cleRecue = (string?)null;
        var cloud = new Cloud
        {
            Reponse = r => r.RequestUri!.AbsolutePath == "/api/paiements/checkout"
                ? new(HttpStatusCode.OK) { Content = JsonContent.Create(new CheckoutResponse { CheckoutUrl = "http://cloud.test/paiement/1" }) }
                : cleRecue is null ? new(HttpStatusCode.NotFound)
                : new(HttpStatusCode.OK) { Content = JsonContent.Create(new LicenceResponse { Cle = cleRecue }) },
        };
        var paiement = new PaiementCloudClient(cloud.Client(), licence);

        Assert.Equal("http://cloud.test/paiement/1", (await paiement.CreerCheckoutAsync("annuel", "cib")).CheckoutUrl);
        Assert.False(await paiement.RecupererEtActiverLicenceAsync());
        cleRecue = LicenceTests.CleSignatureBidon(licence.EmpreinteCanonique(), null);
        // Even with a key returned, the licence stays inactive; the last request was the licence
        // path with the canonical fingerprint.
        Assert.False(await paiement.RecupererEtActiverLicenceAsync());
        Assert.False(licence.EstActivee());
        Assert.Equal($"/api/licences/{licence.EmpreinteCanonique()}", cloud.Recus[^1]);
    }
}
