using System;
using System.Collections.Concurrent;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>
/// Rend l'aperçu d'un tissu, déterministe à partir d'une « graine » (le code de la référence, ou un
/// libellé de couleur). Aucune photo requise : un grain fibreux (filaments) sur une teinte stable.
/// Deux mots qui ont la même graine donnent exactement la même texture, sans stocker d'image.
/// </summary>
public static partial class TextureTissu
{
    /// <summary>
    /// The preview is 220 x 128 pixels at 4 bytes each (Bgra32), so every buffer index below is
    /// (row * Largeur + column) * 4.
    /// </summary>
    private const int Largeur = 220;
    private const int Hauteur = 128;

    /// <summary>Aperçus déjà rendus, par graine : l'ensemble des couleurs nommées est fini, c'est bien borné.</summary>
    private static readonly ConcurrentDictionary<string, ImageSource> Cache = new(StringComparer.OrdinalIgnoreCase);

    public static ImageSource Pour(string? graine)
    {
        // Cache keys cannot be blank, so empty and whitespace seeds all share one cached preview.
        if (string.IsNullOrWhiteSpace(graine)) graine = "—";
        // GetOrAdd can run Generer twice for the same seed under contention; one of the results is
        // kept.
        return Cache.GetOrAdd(graine, Generer);
    }

    /// <summary>
    /// Dégradé rayé de la couleur (teinte, plus clair, plus foncé), en bandes nettes répétées.
    /// </summary>
    public static Brush RayuresPour(string? couleurHex)
    {
        // A missing or unparseable colour falls back to the first palette entry.
        var teinte = ParseHex(couleurHex) ?? ParseHex(Pastilles[0])!.Value;
        Color Ton(double k) => Color.FromRgb(
            (byte)Math.Clamp(teinte.R * k, 0, 255),
            (byte)Math.Clamp(teinte.G * k, 0, 255),
            (byte)Math.Clamp(teinte.B * k, 0, 255));
        // "moyen" is the base tint, "clair" is 12% lighter and "fonce" is 15% darker. The clamp
        // keeps pale tints from overflowing 255.
        var moyen = Ton(1.00);
        var clair = Ton(1.12);
        var fonce = Ton(0.85);

        // The absolute 8.2 x 3.8 pixel vector, repeated, draws diagonal stripes of three equal
        // bands whatever the size of the element.
        var brush = new LinearGradientBrush { MappingMode = BrushMappingMode.Absolute, StartPoint = new(0, 0), EndPoint = new(8.2, 3.8), SpreadMethod = GradientSpreadMethod.Repeat };
        // Each pair of stops shares an offset, so the bands have hard edges instead of blends.
        brush.GradientStops = new GradientStopCollection
        {
            new GradientStop(moyen, 0.000),
            new GradientStop(moyen, 0.333),
            new GradientStop(clair, 0.333),
            new GradientStop(clair, 0.666),
            new GradientStop(fonce, 0.666),
            new GradientStop(fonce, 1.000),
        };
        // Freezing lets the brush be shared and used across threads.
        brush.Freeze();
        return brush;
    }

    /// <summary>Aperçu pour un formulaire : la matière et la couleur déjà choisies, sans passer par le cache.</summary>
    public static ImageSource Apercu(string? matiere, string? couleurHex, string? graine)
        => Generer($"tex:{matiere}|{couleurHex}|{graine}");

    // --- Les quatre matières --------------------------------------------------
    //
    // Un aperçu n'a pas à imiter la photo : il doit rendre la sensation au regard,
    // et surtout faire passer les quatre matières pour des matières distinctes.

    private static ImageSource Generer(string graine)
    {
        static byte Borne(int v) => (byte)Math.Clamp(v, 0, 255);

        // Vraie photo : elle remplace tout aperçu généré.
        if (graine.StartsWith("photo:", StringComparison.OrdinalIgnoreCase))
        {
            // Everything after the "photo:" prefix is the file path and must be absolute for the
            // Uri below.
            var chemin = graine["photo:".Length..];
            try
            {
                var bi = new BitmapImage();
                bi.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file can be replaced or
                // deleted afterwards.
                bi.CacheOption = BitmapCacheOption.OnLoad; // ne pas garder le fichier ouvert
                bi.DecodePixelWidth = 440; // assez pour le rendu tuilé (grand format), borné pour l'aperçu de liste
                bi.UriSource = new Uri(chemin, UriKind.Absolute);
                bi.EndInit();
                bi.Freeze();
                return bi;
            }
            catch { /* photo illisible : on retombe sur le rendu généré, aucune ligne ne doit y perdre son aperçu */ }
        }

        var matiere = "lin";
        (byte R, byte G, byte B)? teinte = null;
        var g = graine;
        if (g.StartsWith("tex:", StringComparison.OrdinalIgnoreCase))
        {
            // The limit of 3 keeps any "|" inside the code or name within the last part.
            var parties = g[4..].Split('|', 3);
            // A malformed "tex:" seed keeps linen, and the hash then includes the "tex:" prefix.
            if (parties.Length == 3)
            {
                // An unknown material, or an empty one, falls to the linen branch of the switch.
                matiere = parties[0].ToLowerInvariant();
                teinte = ParseHex(parties[1]);
                g = parties[2];
            }
            // Matière ou couleur vide : lin par défaut, teinte tirée de la graine.
        }

        var hachage = 2166136261u;
        // The same hash seeds both the fallback tint and Random, so one seed always yields the
        // same pixels.
        foreach (var c in g.ToLowerInvariant()) hachage = (hachage ^ c) * 16777619u;
        var fond = teinte ?? ParseHex(Pastilles[hachage % (uint)Pastilles.Length])!.Value;
        // Masking the sign bit keeps the Random seed non-negative.
        var alea = new Random((int)hachage & 0x7FFFFFFF);
        var pixels = new byte[Largeur * Hauteur * 4];

        void Ajouter(int col, int ligne, int delta)
        {
            // Strokes may run off the edges; pixels outside the image are silently skipped.
            if (col < 0 || col >= Largeur || ligne < 0 || ligne >= Hauteur) return;
            var indice = (ligne * Largeur + col) * 4;
            // The alpha byte at index +3 is never changed here, so it stays at 255.
            pixels[indice] = Borne(pixels[indice] + delta);
            pixels[indice + 1] = Borne(pixels[indice + 1] + delta);
            pixels[indice + 2] = Borne(pixels[indice + 2] + delta);
        }

        // Une trame nette : des fils parallèles dans les deux sens, un tous les « pas » pixels,
        // chacun d'un ton légèrement différent.
        void Trame(int pas)
        {
            // Both directions draw with the same pitch; each thread gets one random tone, biased
            // slightly light.
            for (int sens = 0; sens < 2; sens++) // 0 = trame, 1 = chaîne
            {
                bool horizontal = sens == 0;
                for (int f = 0; f < (horizontal ? Hauteur : Largeur); f += pas)
                {
                    // Tone range is (-0.45..0.55) x 34, which is about -15 to +18.
                    int ton = (int)((alea.NextDouble() - 0.45) * 34);
                    for (int i = 0; i < (horizontal ? Largeur : Hauteur); i++)
                        Ajouter(horizontal ? i : f, horizontal ? f : i, ton);
                }
            }
        }

        // Des flammes de fil : des segments plus clairs ou plus sombres, horizontaux ou verticaux,
        // posés au hasard.
        void Slubs(int nombre)
        {
            for (int s = 0; s < nombre; s++)
            {
                bool horizontal = alea.Next(2) == 0;
                int axe = alea.Next(horizontal ? Hauteur : Largeur);
                int deb = alea.Next(horizontal ? Largeur : Hauteur);
                // Slubs are 14 to 59 pixels long and may overrun the edge, where they are clipped.
                int longueur = 14 + alea.Next(46);
                int ton = (int)((alea.NextDouble() - 0.4) * 56);
                for (int i = deb; i < deb + longueur; i++)
                    Ajouter(horizontal ? i : axe, horizontal ? axe : i, ton);
            }
        }

        // Fond uni
        for (int ligne = 0; ligne < Hauteur; ligne++)
            for (int col = 0; col < Largeur; col++)
            {
                int indice = (ligne * Largeur + col) * 4;
                // The byte order is B, G, R, A to match PixelFormats.Bgra32.
                pixels[indice] = fond.B; pixels[indice + 1] = fond.G; pixels[indice + 2] = fond.R; pixels[indice + 3] = 255;
            }

        switch (matiere)
        {
            case "velours":
                // Des brins de poil courts et verticaux, plus clairs ou plus sombres, dans tout le tissu.
                for (int s = 0; s < 6000; s++)
                {
                    int col = alea.Next(Largeur), ligne = alea.Next(Hauteur);
                    int longueur = 2 + alea.Next(4);
                    // Each strand gets a signed delta with magnitude up to 13 to 35.
                    int delta = (int)((alea.NextDouble() - 0.5) * 2 * (13 + alea.Next(23)));
                    for (int i = 0; i < longueur; i++) Ajouter(col, ligne + i, delta);
                }
                // Puis des reflets en biais, clairs pour les premiers et sombres pour les autres :
                // le chatoiement du poil couché.
                for (int i = 0; i < 7; i++)
                {
                    // The first 4 sheens brighten and the last 3 darken.
                    bool clair = i < 4;
                    // Starting up to 40 pixels left of the image lets the slant of ligne / 3 (up to
                    // +42 pixels at the bottom) still cover the left edge.
                    int debut = alea.Next(-40, Largeur);
                    int largeur = 14 + alea.Next(22);
                    int ton = clair ? 12 + alea.Next(10) : -(10 + alea.Next(10));
                    for (int ligne = 0; ligne < Hauteur; ligne++)
                        for (int i2 = 0; i2 < largeur; i2++)
                        {
                            // This is a triangular profile: full strength at the band centre and
                            // zero at its edges.
                            double k = 1 - Math.Abs(i2 - largeur / 2.0) / (largeur / 2.0);
                            Ajouter(debut + i2 + ligne / 3, ligne, (int)(ton * k));
                        }
                }
                break;

            case "satin":
                // Des reflets horizontaux, alternativement clairs et sombres, puis un fin lissé
                // une ligne sur deux.
                for (int bande = 0; bande < 8; bande++)
                {
                    int haut = alea.Next(Hauteur);
                    int epaisseur = 8 + alea.Next(14);
                    // Even bands are lighter and odd bands darker, each by 10 to 23.
                    int ton = (bande % 2 == 0 ? 1 : -1) * (10 + alea.Next(14));
                    for (int i = 0; i < epaisseur; i++)
                    {
                        double k = 1 - Math.Abs(i - epaisseur / 2.0) / (epaisseur / 2.0);
                        for (int col = 0; col < Largeur; col++)
                            Ajouter(col, haut + i, (int)(ton * k));
                    }
                }
                // Lightening every other row by 4 to 8 gives the fine satin lines.
                for (int ligne = 0; ligne < Hauteur; ligne += 2)
                {
                    int ton = 4 + alea.Next(5);
                    for (int col = 0; col < Largeur; col++)
                        Ajouter(col, ligne, ton);
                }
                break;

            case "coton":
                Trame(2);
                Slubs(8);
                break;

            // Compared with cotton, linen has a wider pitch and many more slubs, which is what
            // tells them apart.
            default: // lin : la trame nette, légèrement lâche, et le défaut de filage
                Trame(3);
                Slubs(22);
                break;
        }

        // Le grain fin commun à tous: ce qui empêche l'aperçu d'être un aplat.
        for (int i = 0; i < pixels.Length; i += 4)
        {
            // Noise of -7 to +7 is applied equally to all three channels, so it changes
            // brightness, not hue.
            int d = alea.Next(-7, 8);
            pixels[i] = Borne(pixels[i] + d); pixels[i + 1] = Borne(pixels[i + 1] + d); pixels[i + 2] = Borne(pixels[i + 2] + d);
        }

        // The stride is Largeur * 4 bytes per row.
        BitmapSource bmp = BitmapSource.Create(Largeur, Hauteur, 96, 96, PixelFormats.Bgra32, null, pixels, Largeur * 4);
        bmp.Freeze();
        return bmp;
    }

}
