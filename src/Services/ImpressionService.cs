/*
 * Builds ESC/POS tickets for sales, bale receptions and a test print, and sends the bytes through
 * the Windows spooler to the printer named in the local settings. Each public print method fetches
 * the company settings, builds the byte array on the calling thread and then sends it on the
 * thread pool. Sending opens the printer, a document and a page, and always closes them in reverse
 * order through nested finally blocks. Spooler failures become InvalidOperationException carrying
 * the localized failure text and the Win32 error message.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using static Obdatix.App.Services.DocumentPdf;

namespace Obdatix.App.Services;

/// <summary>
/// Tickets de caisse en ESC/POS, envoyés bruts (RAW) par le spouleur Windows à l'imprimante choisie
/// dans les réglages (UiSettingsStore.Courant.ImprimanteTicket).
/// </summary>
public class ImpressionService : IImpressionService
{
    private readonly IParametresService _parametres;

    public ImpressionService(IParametresService parametres) => _parametres = parametres;

    /// <summary>Imprimantes locales et connexions réseau (Windows) ; aucune ailleurs.</summary>
    public IReadOnlyList<string> ImprimantesInstallees()
    {
        // Returning before any winspool call means other systems never try to load the Windows
        // library.
        if (!OperatingSystem.IsWindows()) return [];
        const int Locales = 2, Connexions = 4;
        // The first call passes no buffer and only reports in taille the byte count needed for
        // level 4 entries; zero means there is nothing to list.
        EnumPrinters(Locales | Connexions, null, 4, IntPtr.Zero, 0, out var taille, out _);
        if (taille == 0) return [];
        var tampon = Marshal.AllocHGlobal(taille);
        try
        {
            // Each entry spans three pointers, so with 8-byte pointers the name of entry 2 is read
            // from offset 48; empty names are dropped.
            if (!EnumPrinters(Locales | Connexions, null, 4, tampon, taille, out _, out var nombre)) return [];
            // PRINTER_INFO_4 : nom, serveur (pointeurs) puis attributs, soit trois pointeurs de large.
            return Enumerable.Range(0, nombre)
                .Select(i => Marshal.PtrToStringUni(Marshal.ReadIntPtr(tampon, i * 3 * IntPtr.Size)) ?? "")
                .Where(n => n.Length > 0).ToList();
        }
        finally { Marshal.FreeHGlobal(tampon); }
    }

    public async Task ImprimerTicketAsync(Vente vente)
    {
        // The spooler calls block, so they run on the thread pool; any exception thrown by Envoyer
        // still reaches the caller through the await.
        var octets = TicketVente(vente, await _parametres.GetAsync(), UiSettingsStore.Courant);
        await Task.Run(() => Envoyer(octets, vente.Numero));
    }

    public async Task ImprimerTicketReceptionAsync(Balle balle)
    {
        var octets = TicketReception(balle, await _parametres.GetAsync(), UiSettingsStore.Courant);
        await Task.Run(() => Envoyer(octets, balle.CodeBalle));
    }

    public async Task ImprimerTestAsync()
    {
        var reglages = UiSettingsStore.Courant;
        // Column count follows the configured paper width, and the ruler below uses it, so with 12
        // columns it prints 123456789012.
        var t = new TicketEscPos(reglages.LargeurPapierMm);
        // La règle de chiffres montre la largeur utile du papier.
        var octets = t.Centre((await _parametres.GetAsync()).Nom, true).Centre(Lang.Get("Impr_Test")).Trait()
            .Texte(reglages.ImprimanteTicket ?? "").Texte(string.Concat(Enumerable.Range(1, t.Colonnes).Select(i => (char)('0' + i % 10))))
            .Terminer(reglages.CouperPapier, false);
        await Task.Run(() => Envoyer(octets, Lang.Get("Impr_Test")));
    }

    /// <summary>Ticket d'une vente (lignes, client et paiements chargés) ; le tiroir s'ouvre si réglé.</summary>
    public static byte[] TicketVente(Vente vente, ParametresSociete societe, UiSettings reglages)
    {
        var t = EnTete(new TicketEscPos(reglages.LargeurPapierMm), societe)
            .Paire(Lang.Get("Doc_Numero"), vente.Numero)
            .Paire(Lang.Get("Doc_Date"), vente.Date.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture))
            .Paire(Lang.Get("Doc_Client"), vente.Client?.Nom ?? Lang.Get("Doc_ClientComptoir")).Trait();
        // Each line prints its designation, then quantity times unit price on the left and the
        // line amount on the right.
        foreach (var l in vente.Lignes)
            t.Texte(l.Designation).Paire($"  {Metres(l.QuantiteMetres)} x {Montant(l.PrixMetre)}", Montant(l.MontantLigne));
        t.Trait()
            .Paire(Lang.Get("Doc_TotalHT"), Montant(vente.MontantHT))
            .Paire($"{Lang.Get("Doc_Tva")} {vente.TauxTva:0.##} %", Montant(vente.MontantTva))
            .Paire(Lang.Get("Doc_TotalTTC"), Montant(vente.MontantTTC))
            .Paire(Lang.Get("Doc_Paye"), Montant(vente.MontantPaye))
            .Paire(Lang.Get("Doc_Reste"), Montant(vente.MontantTTC - vente.MontantPaye));
        // Only sale tickets pass the drawer setting; reception and test tickets always pass false.
        return t.Terminer(reglages.CouperPapier, reglages.OuvrirTiroir);
    }

    /// <summary>Ticket de réception d'une balle (fournisseur, gammes, couleurs et rouleaux chargés), sans tiroir.</summary>
    public static byte[] TicketReception(Balle balle, ParametresSociete societe, UiSettings reglages)
    {
        var t = EnTete(new TicketEscPos(reglages.LargeurPapierMm), societe).Centre(Lang.Get("Doc_Reception"), true)
            .Paire(Lang.Get("Doc_Balle"), balle.CodeBalle)
            .Paire(Lang.Get("Doc_Date"), Date(balle.DateReception))
            .Paire(Lang.Get("Doc_Fournisseur"), balle.Fournisseur?.Nom ?? "")
            .Paire(Lang.Get("Doc_Reference"), balle.Reference?.Code ?? "").Trait();
        foreach (var g in balle.Gammes)
            foreach (var c in g.Couleurs)
                foreach (var r in c.Rouleaux)
                    t.Paire($"{g.Nom} {c.Nom} {r.CodeRouleau}", Metres(r.LongueurInitiale));
        // The metre total adds the initial length of every roll across all ranges and colours, so
        // rolls of 50 and 30 give 80.
        t.Trait()
            .Paire(Lang.Get("Doc_TotalMetres"), Metres(balle.Gammes.Sum(g => g.Couleurs.Sum(c => c.Rouleaux.Sum(r => r.LongueurInitiale)))))
            .Paire(Lang.Get("Doc_MontantAchat"), Montant(balle.MontantTotalAchat))
            .Paire(Lang.Get("Doc_Acompte"), Montant(balle.Acompte))
            .Paire(Lang.Get("Doc_Reste"), Montant(balle.ResteDu));
        return t.Terminer(reglages.CouperPapier, false);
    }

    private static TicketEscPos EnTete(TicketEscPos t, ParametresSociete societe)
    {
        t.Centre(societe.Nom, true);
        // Blank address or phone lines are skipped instead of printing empty centred lines.
        if (!string.IsNullOrWhiteSpace(societe.Adresse)) t.Centre(societe.Adresse);
        if (!string.IsNullOrWhiteSpace(societe.Telephone)) t.Centre(societe.Telephone);
        return t.Trait();
    }

    /// <summary>Envoie les octets tels quels (type RAW) à l'imprimante des réglages.</summary>
    private static void Envoyer(byte[] octets, string document)
    {
        var imprimante = UiSettingsStore.Courant.ImprimanteTicket;
        if (string.IsNullOrWhiteSpace(imprimante)) throw new InvalidOperationException(Lang.Get("Impr_AucuneImprimante"));
        // The handle opened here is released by the outer finally, even when a later spooler step
        // throws.
        if (!OpenPrinter(imprimante, out var h, IntPtr.Zero)) throw Echec();
        try
        {
            // Level 1 takes the InfoDocument layout; type RAW makes the spooler pass the ESC/POS
            // bytes to the printer unchanged.
            if (!StartDocPrinter(h, 1, new InfoDocument { Nom = document, Type = "RAW" })) throw Echec();
            try
            {
                // A write that reports fewer bytes than were given is treated as a failure just
                // like a false return.
                if (!StartPagePrinter(h) || !WritePrinter(h, octets, octets.Length, out var ecrits) || ecrits != octets.Length)
                    throw Echec();
                // EndDocPrinter in the finally runs after the page ends, or straight away when a
                // step failed.
                EndPagePrinter(h);
            }
            finally { EndDocPrinter(h); }
        }
        finally { ClosePrinter(h); }
    }

    /// <summary>
    /// Must be called right after the failing call, since it reads the last error recorded by the
    /// SetLastError imports.
    /// </summary>
    private static InvalidOperationException Echec()
        => new($"{Lang.Get("Impr_Echec")} {new Win32Exception(Marshal.GetLastPInvokeError()).Message}");

    /// <summary>
    /// Field order must stay name, output file, data type, because the spooler reads the object as
    /// a sequential structure of three Unicode string pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private sealed class InfoDocument
    {
        public string? Nom;
        public string? Fichier;
        public string? Type;
    }

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool EnumPrinters(int flags, string? nom, int niveau, IntPtr tampon, int taille, out int requis, out int nombre);

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool OpenPrinter(string nom, out IntPtr h, IntPtr defauts);

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool StartDocPrinter(IntPtr h, int niveau, [In] InfoDocument info);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool StartPagePrinter(IntPtr h);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool WritePrinter(IntPtr h, byte[] octets, int taille, out int ecrits);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndPagePrinter(IntPtr h);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndDocPrinter(IntPtr h);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr h);
}
