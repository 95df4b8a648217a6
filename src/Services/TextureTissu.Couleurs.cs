using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>
/// Noms de couleurs, teintes et graines de <see cref="TextureTissu"/> : la partie sans type WPF.
/// </summary>
public static partial class TextureTissu
{
    /// <summary>Teintes données à une référence sans couleur, tirées de son code.</summary>
    public static readonly string[] Pastilles = { "#6D5180", "#805168", "#516D80", "#5E7A54", "#A35232", "#B08A3E", "#B3A98F", "#4A4A4A" };

    /// <summary>Matières offertes en saisie.</summary>
    public static readonly string[] Matieres = { "velours", "lin", "satin", "coton" };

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
