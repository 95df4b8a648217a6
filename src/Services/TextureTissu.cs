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
public static class TextureTissu
{
    /// <summary>
    /// The preview is 220 x 128 pixels at 4 bytes each (Bgra32), so every buffer index below is
    /// (row * Largeur + column) * 4.
    /// </summary>
    private const int Largeur = 220;
    private const int Hauteur = 128;

    /// <summary>Teintes données à une référence sans couleur, tirées de son code.</summary>
    public static readonly string[] Pastilles = { "#6D5180", "#805168", "#516D80", "#5E7A54", "#A35232", "#B08A3E", "#B3A98F", "#4A4A4A" };

    /// <summary>Matières offertes en saisie.</summary>
    public static readonly string[] Matieres = { "velours", "lin", "satin", "coton" };

    /// <summary>Aperçus déjà rendus, par graine : l'ensemble des couleurs nommées est fini, c'est bien borné.</summary>
    private static readonly ConcurrentDictionary<string, ImageSource> Cache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Couleurs nommées, donc connues : ce qu'on cherche à reproduire en priorité.</summary>
    private static readonly Dictionary<string, string> CouleursNommees = new(StringComparer.OrdinalIgnoreCase)
    {
        ["noir"] = "#1E1E22", ["blanc"] = "#F2F0EA", ["beige"] = "#D8C9A8", ["gris"] = "#8A8F98",
        ["gris clair"] = "#C4C8CE", ["gris anthracite"] = "#3C4148", ["gris souris"] = "#9AA0A8", ["gris fonce"] = "#55595F",
        ["bleu"] = "#2E5EA8", ["bleu marine"] = "#1E2C55", ["bleu ciel"] = "#7EB6E8", ["bleu nuit"] = "#16224A", ["bleu roi"] = "#2246B8", ["bleu petrole"] = "#1F5E6E",
        ["rouge"] = "#C0392B", ["bordeaux"] = "#6E2436", ["grenat"] = "#7A1F33", ["rose"] = "#E48FB4", ["rose pale"] = "#F2C4D4", ["fuchsia"] = "#C43A8A", ["saumon"] = "#EFA087",
        ["vert"] = "#3E7A4E", ["vert kaki"] = "#6E7245", ["kaki"] = "#6E7245", ["vert emeraude"] = "#2E8B6A", ["vert bouteille"] = "#1F5236", ["vert olive"] = "#6B6E33", ["vert menthe"] = "#8FD4B4",
        ["jaune"] = "#E8C63C", ["moutarde"] = "#C89B3C", ["ocre"] = "#C1863B", ["orange"] = "#E07B2A", ["corail"] = "#E8705A", ["abricot"] = "#EFA35C",
        ["marron"] = "#6B4A2F", ["chocolat"] = "#4E3220", ["camel"] = "#B98A55", ["taupe"] = "#8A7A6A",
        ["creme"] = "#EFE7D2", ["ecru"] = "#E8DFC8", ["ivoire"] = "#F1EBDB",
        ["violet"] = "#6D4A9E", ["mauve"] = "#9A7AB8", ["lilas"] = "#B49AD4", ["prune"] = "#5E2A52", ["turquoise"] = "#3AAFA9", ["cyan"] = "#3AA9C8", ["indigo"] = "#3A3A8C",
        ["dore"] = "#C8A23C", ["or"] = "#C8A23C", ["argente"] = "#B8BCC4", ["argent"] = "#B8BCC4", ["bronze"] = "#9C7A3C", ["cuivre"] = "#B06A3C",
        // En arabe aussi.
        ["اسود"] = "#1E1E22", ["أسود"] = "#1E1E22", ["ابيض"] = "#F2F0EA", ["أبيض"] = "#F2F0EA", ["بيج"] = "#D8C9A8", ["رمادي"] = "#8A8F98",
        ["ازرق"] = "#2E5EA8", ["أزرق"] = "#2E5EA8", ["كحلي"] = "#1E2C55", ["سماوي"] = "#7EB6E8", ["احمر"] = "#C0392B", ["أحمر"] = "#C0392B", ["خمري"] = "#6E2436",
        ["وردي"] = "#E48FB4", ["اخضر"] = "#3E7A4E", ["أخضر"] = "#3E7A4E", ["زيتي"] = "#6E7245", ["اصفر"] = "#E8C63C", ["أصفر"] = "#E8C63C", ["خردلي"] = "#C89B3C",
        ["برتقالي"] = "#E07B2A", ["بني"] = "#6B4A2F", ["جملي"] = "#B98A55", ["بنفسجي"] = "#6D4A9E", ["موف"] = "#9A7AB8", ["تركواز"] = "#3AAFA9", ["ذهبي"] = "#C8A23C", ["فضي"] = "#B8BCC4",
    };

    /// <summary>La graine d'une référence : sa photo si elle existe, sinon son code et son nom, précédés
    /// d'une matière et d'une couleur (« tex: », lues par le rendu) quand elles sont connues.</summary>
    public static string GrainePour(Reference r)
        => GrainePour(r.Code, r.Nom, r.Matiere, r.CouleurHex, r.PhotoPath);

    /// <summary>
    /// Order of precedence: an existing photo file, then a "tex:" seed whenever either material or
    /// colour is set, then plain code and name. Only the "tex:" form carries a material into the
    /// renderer.
    /// </summary>
    public static string GrainePour(string code, string nom, string? matiere, string? couleurHex, string? photoPath)
    {
        // Une vraie photo bat tout : ce qu'on voit est le tissu tel qu'il est.
        if (!string.IsNullOrWhiteSpace(photoPath) && System.IO.File.Exists(photoPath))
            return "photo:" + photoPath;

        // Matière et couleur connues : on rend ce qu'on annonce (« velours noir » , du velours noir).
        if (!string.IsNullOrWhiteSpace(matiere) || !string.IsNullOrWhiteSpace(couleurHex))
            return $"tex:{matiere ?? "lin"}|{couleurHex ?? ""}|{code} {nom}";

        // Without material or colour the seed is just code and name, so the renderer hashes it to
        // pick a palette colour and renders it as linen.
        return code + " " + nom;
    }

    public static ImageSource Pour(string? graine)
    {
        // Cache keys cannot be blank, so empty and whitespace seeds all share one cached preview.
        if (string.IsNullOrWhiteSpace(graine)) graine = "—";
        // GetOrAdd can run Generer twice for the same seed under contention; one of the results is
        // kept.
        return Cache.GetOrAdd(graine, Generer);
    }

    public static string CouleurNomVersHex(string? nom)
    {
        // Normalising strips accents, so "rose pâle" matches the key "rose pale" and "أسود" falls
        // back to the same shade as "اسود".
        var k = Normaliser(nom);
        // An empty or null name gets the first palette colour rather than a hashed one.
        if (k.Length == 0) return Pastilles[0];
        if (CouleursNommees.TryGetValue(k, out var h)) return h;

        // « noir foncé », « bleu marine », « rose pâle » : on retrouve la couleur de base dans l'expression.
        string? meilleure = null;
        // The longest contained key wins, so "bleu marine foncé" gives navy instead of plain blue.
        // Keys are normalised each time because the Arabic ones carry marks.
        foreach (var mot in CouleursNommees.Keys)
            if (k.Contains(Normaliser(mot)) && (meilleure is null || mot.Length > meilleure.Length))
                meilleure = mot;
        // Containment is on raw substrings, so a short key such as "or" matches inside longer
        // unrelated words.
        if (meilleure is not null) return CouleursNommees[meilleure];

        // Sinon, premier mot connu.
        var premier = k.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        // Unlike the containment loop above, this lookup does not normalise the key, so it only
        // matches keys that are already accent-free.
        if (premier is not null && CouleursNommees.TryGetValue(premier, out var h2)) return h2;

        // Unknown names hash to a stable palette colour. The name serves as the code, and the nom
        // part is empty, so the hashed text is "name ".
        return CouleurHexPour(nom, string.Empty, null);
    }

    private static string Normaliser(string? s)
    {
        // FormD decomposition splits accented letters into a base letter plus combining marks, and
        // the loop then drops those marks.
        var valeur = (s ?? string.Empty).Trim().ToLowerInvariant().Normalize(System.Text.NormalizationForm.FormD);
        var sb = new System.Text.StringBuilder(valeur.Length);
        foreach (var c in valeur)
            if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                sb.Append(c);
        return sb.ToString();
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
        // Despite the names, "clair" is the base tint, "moyen" is 12% lighter and "fonce" is 15%
        // darker. The clamp keeps pale tints from overflowing 255.
        var clair = Ton(1.00);
        var moyen = Ton(1.12);
        var fonce = Ton(0.85);

        // The absolute 8.2 x 3.8 pixel vector, repeated, draws diagonal stripes of three equal
        // bands whatever the size of the element.
        var brush = new LinearGradientBrush { MappingMode = BrushMappingMode.Absolute, StartPoint = new(0, 0), EndPoint = new(8.2, 3.8), SpreadMethod = GradientSpreadMethod.Repeat };
        // Each pair of stops shares an offset, so the bands have hard edges instead of blends.
        brush.GradientStops = new GradientStopCollection
        {
            new GradientStop(clair, 0.000),
            new GradientStop(clair, 0.333),
            new GradientStop(moyen, 0.333),
            new GradientStop(moyen, 0.666),
            new GradientStop(fonce, 0.666),
            new GradientStop(fonce, 1.000),
        };
        // Freezing lets the brush be shared and used across threads.
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// Teinte imposée si elle est valide ; sinon une pastille stable tirée du code et du nom
    /// (hachage FNV-1a, modulo le nombre de pastilles).
    /// </summary>
    public static string CouleurHexPour(string code, string nom, string? couleurHex)
    {
        // The colour is accepted with or without "#", but it must be exactly six hex digits.
        if (!string.IsNullOrWhiteSpace(couleurHex) && ParseHex(couleurHex) is not null)
        {
            return couleurHex.StartsWith('#') ? couleurHex : "#" + couleurHex;
        }

        // Lower-casing makes the palette choice case-insensitive. The same hash is used in
        // Generer, so a reference without a colour shows matching stripes and preview.
        var empreinte = (code + " " + nom).ToLowerInvariant();
        var hachage = 2166136261u; // FNV-1a 32 bits, stable d'une session à l'autre.
        // Arithmetic is unchecked uint, so the multiplication wraps modulo 2^32 by design.
        foreach (var c in empreinte) hachage = (hachage ^ c) * 16777619u;
        return Pastilles[hachage % (uint)Pastilles.Length];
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
        var cfg = teinte ?? ParseHex(Pastilles[hachage % (uint)Pastilles.Length])!.Value;
        // Masking the sign bit keeps the Random seed non-negative.
        var alea = new Random((int)hachage & 0x7FFFFFFF);
        var pixels = new byte[Largeur * Hauteur * 4];

        void Ajouter(int col, int enc, int delta)
        {
            // Strokes may run off the edges; pixels outside the image are silently skipped.
            if (col < 0 || col >= Largeur || enc < 0 || enc >= Hauteur) return;
            var fin = (enc * Largeur + col) * 4;
            // The alpha byte at index +3 is never changed here, so it stays at 255.
            pixels[fin] = Borne(pixels[fin] + delta);
            pixels[fin + 1] = Borne(pixels[fin + 1] + delta);
            pixels[fin + 2] = Borne(pixels[fin + 2] + delta);
        }

        // Une trame nette : des fils parallèles dans les deux sens, un tous les « pas » pixels,
        // chacun d'un ton légèrement différent.
        void Trame(int pas)
        {
            // Both directions draw with the same pitch; each thread gets one random tone, biased
            // slightly light.
            for (int sens = 0; sens < 2; sens++) // 0 = trame, 1 = chaîne
            {
                bool enC = sens == 0;
                for (int f = 0; f < (enC ? Hauteur : Largeur); f += pas)
                {
                    // Tone range is (-0.45..0.55) x 34, which is about -15 to +18.
                    int ton = (int)((alea.NextDouble() - 0.45) * 34);
                    for (int i = 0; i < (enC ? Largeur : Hauteur); i++)
                        Ajouter(enC ? i : f, enC ? f : i, ton);
                }
            }
        }

        // Des flammes de fil : des segments plus clairs ou plus sombres, horizontaux ou verticaux,
        // posés au hasard.
        void Slubs(int nombre)
        {
            for (int s = 0; s < nombre; s++)
            {
                bool enC = alea.Next(2) == 0;
                int axe = alea.Next(enC ? Hauteur : Largeur);
                int deb = alea.Next(enC ? Largeur : Hauteur);
                // Slubs are 14 to 59 pixels long and may overrun the edge, where they are clipped.
                int longueur = 14 + alea.Next(46);
                int ton = (int)((alea.NextDouble() - 0.4) * 56);
                for (int i = deb; i < deb + longueur; i++)
                    Ajouter(enC ? i : axe, enC ? axe : i, ton);
            }
        }

        // Fond uni
        for (int enc = 0; enc < Hauteur; enc++)
            for (int col = 0; col < Largeur; col++)
            {
                int fin = (enc * Largeur + col) * 4;
                // The byte order is B, G, R, A to match PixelFormats.Bgra32.
                pixels[fin] = cfg.B; pixels[fin + 1] = cfg.G; pixels[fin + 2] = cfg.R; pixels[fin + 3] = 255;
            }

        switch (matiere)
        {
            case "velours":
                // Des brins de poil courts et verticaux, plus clairs ou plus sombres, dans tout le tissu.
                for (int s = 0; s < 6000; s++)
                {
                    int col = alea.Next(Largeur), enc = alea.Next(Hauteur);
                    int longueur = 2 + alea.Next(4);
                    // Each strand gets a signed delta with magnitude up to 13 to 35.
                    int delta = (int)((alea.NextDouble() - 0.5) * 2 * (13 + alea.Next(23)));
                    for (int i = 0; i < longueur; i++) Ajouter(col, enc + i, delta);
                }
                // Puis des reflets en biais, clairs pour les premiers et sombres pour les autres :
                // le chatoiement du poil couché.
                for (int i = 0; i < 7; i++)
                {
                    // The first 4 sheens brighten and the last 3 darken.
                    bool droite = i < 4;
                    // Starting up to 40 pixels left of the image lets the slant of enc / 3 (up to
                    // +42 pixels at the bottom) still cover the left edge.
                    int debut = alea.Next(-40, Largeur);
                    int largeur = 14 + alea.Next(22);
                    int sens = droite ? 12 + alea.Next(10) : -(10 + alea.Next(10));
                    for (int enc = 0; enc < Hauteur; enc++)
                        for (int i2 = 0; i2 < largeur; i2++)
                        {
                            // This is a triangular profile: full strength at the band centre and
                            // zero at its edges.
                            double k = 1 - Math.Abs(i2 - largeur / 2.0) / (largeur / 2.0);
                            Ajouter(debut + i2 + enc / 3, enc, (int)(sens * k));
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
                for (int enc = 0; enc < Hauteur; enc += 2)
                {
                    int ton = 4 + alea.Next(5);
                    for (int col = 0; col < Largeur; col++)
                        Ajouter(col, enc, ton);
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

    private static (byte R, byte G, byte B)? ParseHex(string? hex)
    {
        if (string.IsNullOrWhiteSpace(hex)) return null;
        hex = hex.TrimStart('#');
        if (hex.Length != 6) return null;
        try
        {
            // Convert.ToByte throws on a non-hex digit, and the catch turns that into null.
            return (Convert.ToByte(hex[..2], 16), Convert.ToByte(hex.Substring(2, 2), 16), Convert.ToByte(hex.Substring(4, 2), 16));
        }
        catch
        {
            return null;
        }
    }

}
