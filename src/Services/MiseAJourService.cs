/*
 * Checks the cloud for a newer published version, downloads the installer to the temp directory
 * with progress reports, verifies its SHA-256 and then starts it before closing the application.
 * Callers go in that order: the check supplies the URL and hash, the download returns the verified
 * path, and the launch takes that path.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using Obdatix.App.Resources;
using Obdatix.App.ViewModels;
using Obdatix.Cloud.Contracts;

namespace Obdatix.App.Services;

/// <summary>Mises à jour depuis le cloud ; <paramref name="quitter"/> ferme l'application après le lancement de l'installateur.</summary>
public class MiseAJourService(HttpClient http, Action quitter) : IMiseAJourService
{
    /// <summary>La mise à jour si la version publiée est plus récente que celle-ci ; sinon (ou cloud injoignable) null.</summary>
    public async Task<MajInfo> VerifierAsync(CancellationToken ct = default)
    {
        try
        {
            var m = await http.GetFromJsonAsync<VersionManifest>("api/version", ct);
            if (m is null || !Version.TryParse(m.Version, out var publiee)
                || publiee <= typeof(MiseAJourService).Assembly.GetName().Version) return null!;
            // A relative URL from the manifest is resolved against the client's base address; an
            // absolute one is kept as is.
            return new MajInfo { Version = m.Version, Url = new Uri(http.BaseAddress!, m.Url).ToString(), Sha256 = m.Sha256, Notes = m.Notes };
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException) { return null!; }
    }

    /// <summary>Télécharge dans un fichier temporaire (progression de 0 à 1) ; lève si le SHA-256 diffère.</summary>
    public async Task<string> TelechargerEtVerifierAsync(MajInfo maj, IProgress<double> progression, CancellationToken ct = default)
    {
        // The file is named after the last segment of the URL path, and File.Create overwrites any
        // file of that name.
        var chemin = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(maj.Url).LocalPath));
        using (var reponse = await http.GetAsync(maj.Url, HttpCompletionOption.ResponseHeadersRead, ct))
        {
            reponse.EnsureSuccessStatusCode();
            // With no Content-Length the total is 0, so only the reports 0 and 1 are made.
            var total = reponse.Content.Headers.ContentLength ?? 0;
            await using var source = await reponse.Content.ReadAsStreamAsync(ct);
            await using var cible = File.Create(chemin);
            var tampon = new byte[81920];
            long lus = 0;
            int n;
            progression.Report(0);
            while ((n = await source.ReadAsync(tampon, ct)) > 0)
            {
                await cible.WriteAsync(tampon.AsMemory(0, n), ct);
                lus += n;
                // Progress is bytes read over total, so 81920 of 204800 reports 0.4.
                if (total > 0) progression.Report((double)lus / total);
            }
        }
        progression.Report(1);

        byte[] hache;
        // The hash is read back from disk only after the write stream has been closed by the block
        // above.
        await using (var fichier = File.OpenRead(chemin)) hache = await SHA256.HashDataAsync(fichier, ct);
        // Convert.ToHexString gives uppercase, so the comparison ignores case; on mismatch the
        // file is deleted before throwing.
        if (!Convert.ToHexString(hache).Equals(maj.Sha256, StringComparison.OrdinalIgnoreCase))
        {
            File.Delete(chemin);
            throw new InvalidOperationException(Lang.Get("Maj_HashInvalide"));
        }
        return chemin;
    }

    public void LancerInstallateurEtQuitter(string cheminExe)
    {
        // The shell starts the installer, then the callback closes the application.
        Process.Start(new ProcessStartInfo(cheminExe) { UseShellExecute = true });
        quitter();
    }
}
