using System.Globalization;
using System.IO;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Obdatix.App.Services;

/// <summary>
/// Mise en page commune des documents PDF (A4) : en-tête de la société, titre, lignes libellé/valeur,
/// tableaux, pages ajoutées au besoin. Porte aussi les formats des montants, mètres et dates.
/// </summary>
public sealed class DocumentPdf
{
    private const double Marge = 40, Interligne = 15;

    // Arial sous Windows ; ailleurs DejaVu Sans (paquet fonts-dejavu-core), présente sur les machines Linux.
    private static readonly string Police = OperatingSystem.IsWindows() ? "Arial" : "DejaVu Sans";
    private static readonly XPdfFontOptions Unicode = new(PdfFontEncoding.Unicode);
    private static readonly XFont Normale = new(Police, 10, XFontStyle.Regular, Unicode);
    private static readonly XFont Grasse = new(Police, 10, XFontStyle.Bold, Unicode);
    private static readonly XFont Titre = new(Police, 16, XFontStyle.Bold, Unicode);

    // Format français, séparateur de milliers en espace simple (lisible par toutes les polices et imprimantes).
    private static readonly NumberFormatInfo Nombres = new() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " };

    public static string Montant(decimal montant) => montant.ToString("N2", Nombres) + " " + Lang.Devise;
    public static string Metres(double metres) => metres.ToString("#,##0.##", Nombres) + " " + Lang.Metre;
    public static string Date(DateTime date) => date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    private readonly PdfDocument _document = new();
    private PdfPage _page = null!;
    private XGraphics _g = null!;
    private double _y;

    /// <summary>Commence le document par l'en-tête de la société puis le titre centré.</summary>
    public DocumentPdf(ParametresSociete societe, string titre)
    {
        _document.Info.Title = titre;
        NouvellePage();
        Texte(societe.Nom, true);
        if (!string.IsNullOrWhiteSpace(societe.Adresse)) Texte(societe.Adresse);
        var contact = string.Join("   ", new[] { societe.Telephone, societe.Email }.Where(t => !string.IsNullOrWhiteSpace(t)));
        if (contact.Length > 0) Texte(contact);
        var ids = string.Join("   ", new[] { ("NIF", societe.NIF), ("RC", societe.RC), ("NIS", societe.NIS), ("AI", societe.AI) }
            .Where(i => !string.IsNullOrWhiteSpace(i.Item2)).Select(i => $"{i.Item1} : {i.Item2}"));
        if (ids.Length > 0) Texte(ids);
        _y += 20;
        _g.DrawString(titre, Titre, XBrushes.Black, new XRect(Marge, _y, _page.Width - 2 * Marge, 20), XStringFormats.TopCenter);
        _y += 35;
    }

    public void Texte(string texte, bool gras = false)
    {
        Place();
        _g.DrawString(texte, gras ? Grasse : Normale, XBrushes.Black, Marge, _y, XStringFormats.TopLeft);
        _y += Interligne;
    }

    public void Ligne(string libelle, string valeur)
    {
        Place();
        _g.DrawString(libelle, Grasse, XBrushes.Black, Marge, _y, XStringFormats.TopLeft);
        _g.DrawString(valeur, Normale, XBrushes.Black, Marge + 170, _y, XStringFormats.TopLeft);
        _y += Interligne;
    }

    public void Espace() => _y += Interligne / 2;

    /// <summary>
    /// Un tableau sur toute la largeur : les colonnes se partagent la largeur selon <paramref name="poids"/> ;
    /// les <paramref name="colonnesTexte"/> premières sont alignées à gauche, les suivantes (nombres) à droite.
    /// </summary>
    public void Tableau(string[] entetes, double[] poids, int colonnesTexte, IEnumerable<string[]> lignes)
    {
        var largeurs = poids.Select(p => p / poids.Sum() * (_page.Width - 2 * Marge)).ToArray();
        Rangee(entetes, Grasse);
        _g.DrawLine(XPens.Black, Marge, _y - 2, _page.Width - Marge, _y - 2);
        foreach (var ligne in lignes) Rangee(ligne, Normale);
        Espace();

        void Rangee(string[] cellules, XFont police)
        {
            Place();
            var x = Marge;
            for (var i = 0; i < cellules.Length; i++)
            {
                var texte = Ajuster(cellules[i], police, largeurs[i] - 6);
                var format = i < colonnesTexte ? XStringFormats.TopLeft : XStringFormats.TopRight;
                _g.DrawString(texte, police, XBrushes.Black, new XRect(x + 3, _y, largeurs[i] - 6, Interligne), format);
                x += largeurs[i];
            }
            _y += Interligne;
        }
    }

    /// <summary>Écrit le fichier dans le dossier des documents et renvoie son chemin.</summary>
    public string Enregistrer(string nomFichier)
    {
        _g.Dispose();
        var chemin = CheminDocument(nomFichier);
        _document.Save(chemin);
        return chemin;
    }

    /// <summary>Chemin d'un fichier du dossier « documents » des données, créé au besoin.</summary>
    public static string CheminDocument(string nomFichier)
    {
        var dossier = Directory.CreateDirectory(Path.Combine(ObdatixPaths.DataDirectory, "documents")).FullName;
        return Path.Combine(dossier, string.Concat(nomFichier.Split(Path.GetInvalidFileNameChars())));
    }

    private string Ajuster(string texte, XFont police, double largeur)
    {
        while (texte.Length > 1 && _g.MeasureString(texte, police).Width > largeur) texte = texte[..^1];
        return texte;
    }

    private void Place()
    {
        if (_y + Interligne > _page.Height - Marge) NouvellePage();
    }

    private void NouvellePage()
    {
        _g?.Dispose();
        _page = _document.AddPage();
        _g = XGraphics.FromPdfPage(_page);
        _y = Marge;
    }
}
