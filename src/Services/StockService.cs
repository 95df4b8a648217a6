/*
 * Builds the stock tree one level at a time. Each level lists its elements from its own query. It
 * then sums the metres, roll count and purchase value of the non-withdrawn rolls beneath each
 * element, using the flat Positions projection, filtered by Portee and grouped by Cle.
 * ParentsAsync marks which elements can be expanded. Search runs the same level builder on five
 * text queries. The detail methods load one element with its ancestors to fill a card, or a
 * reference sheet with ranges, arrivals, movements and recent sales.
 */
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Services;

/// <summary>Arbre du stock (référence, balle, gamme, couleur, rouleau), recherche et fiches.</summary>
public class StockService(IDbContextFactory<ObdatixDbContext> fabrique) : IStockService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;
    /// <summary>
    /// Fixed French culture, so card numbers use a comma decimal and dates read dd/MM/yyyy whatever
    /// the machine's culture.
    /// </summary>
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    /// <summary>Un élément d'un niveau de l'arbre, avant le calcul de ses mètres ; la recherche y joint sa référence.</summary>
    private sealed record Noeud(int Id, string? Code, string Libelle, int? ReferenceId = null);

    /// <summary>Un rouleau non retiré, avec ses ancêtres et le prix d'achat de sa référence.</summary>
    private sealed class Pos
    {
        public int Id { get; init; }
        public int CouleurId { get; init; }
        public int GammeId { get; init; }
        public int BalleId { get; init; }
        public int ReferenceId { get; init; }
        /// <summary>
        /// Remaining length of the roll, not its initial length.
        /// </summary>
        public double Metres { get; init; }
        public decimal? Prix { get; init; }
        /// <summary>
        /// A missing indicative price counts as 0. Example: 12.5 m at 4.00 gives 50.00.
        /// </summary>
        public decimal Valeur => (decimal)Metres * (Prix ?? 0);
    }

    /// <summary>
    /// Stays a query so callers filter it in SQL before loading. Withdrawn rolls are excluded here,
    /// so every total built on it ignores them.
    /// </summary>
    private static IQueryable<Pos> Positions(ObdatixDbContext db) => db.Rouleaux
        .Where(r => r.Statut != StatutRouleau.Retire)
        .Select(r => new Pos
        {
            Id = r.Id, CouleurId = r.CouleurId, GammeId = r.Couleur!.GammeId, BalleId = r.Couleur.Gamme!.BalleId,
            ReferenceId = r.Couleur.Gamme.Balle!.ReferenceId, Metres = r.LongueurRestante,
            Prix = r.Couleur.Gamme.Balle.Reference!.PrixAchatMetreIndicatif,
        });

    /// <summary>
    /// Picks the roll's ancestor id at the given level; the default arm serves the Rouleau level,
    /// where the key is the roll's own id.
    /// </summary>
    private static int Cle(Pos p, TypeNoeud type) => type switch
    {
        TypeNoeud.Reference => p.ReferenceId,
        TypeNoeud.Balle => p.BalleId,
        TypeNoeud.Gamme => p.GammeId,
        TypeNoeud.Couleur => p.CouleurId,
        _ => p.Id,
    };

    /// <summary>Les rouleaux situés sous l'élément de ce niveau et de cet id.</summary>
    private static Expression<Func<Pos, bool>> Portee(TypeNoeud type, int id) => type switch
    {
        TypeNoeud.Reference => p => p.ReferenceId == id,
        TypeNoeud.Balle => p => p.BalleId == id,
        TypeNoeud.Gamme => p => p.GammeId == id,
        TypeNoeud.Couleur => p => p.CouleurId == id,
        _ => p => p.Id == id,
    };

    /// <summary>Les ids des éléments de ce niveau qui ont des enfants.</summary>
    private static async Task<HashSet<int>> ParentsAsync(ObdatixDbContext db, TypeNoeud type) => type switch
    {
        TypeNoeud.Reference => [.. await db.Balles.Select(b => b.ReferenceId).ToListAsync()],
        TypeNoeud.Balle => [.. await db.Gammes.Select(g => g.BalleId).ToListAsync()],
        TypeNoeud.Gamme => [.. await db.Couleurs.Select(c => c.GammeId).ToListAsync()],
        TypeNoeud.Couleur => [.. await Positions(db).Select(p => p.CouleurId).ToListAsync()],
        _ => [],
    };

    /// <summary>
    /// The requete callback lists the elements, and the portee filter limits which rolls are
    /// loaded. Each roll is keyed by Cle at the same level as the elements, so pos[n.Id] holds
    /// exactly the rolls under element n. Elements with no rolls get an empty group and totals of
    /// 0.
    /// </summary>
    private async Task<List<LigneStock>> NiveauAsync(TypeNoeud type, Func<ObdatixDbContext, IQueryable<Noeud>> requete,
        Expression<Func<Pos, bool>> portee)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var noeuds = await requete(db).ToListAsync();
        // Example: at the Gamme level under bale 7, Portee(Balle, 7) loads that bale's rolls, and
        // they are grouped by GammeId.
        var pos = (await Positions(db).Where(portee).ToListAsync()).ToLookup(p => Cle(p, type));
        // At the Couleur level, only colours with a non-withdrawn roll count as parents, while
        // higher levels count any child row. The Rouleau level has none, so rolls are leaves.
        var parents = await ParentsAsync(db, type);
        return noeuds.Select(n => new LigneStock
        {
            Type = type, Id = n.Id, Code = n.Code, Libelle = n.Libelle, ReferenceId = n.ReferenceId,
            MetresRestants = pos[n.Id].Sum(p => p.Metres), NbRouleaux = pos[n.Id].Count(),
            Valeur = pos[n.Id].Sum(p => p.Valeur), ADesEnfants = parents.Contains(n.Id),
        }).ToList();
    }

    /// <summary>
    /// The top level loads all rolls because every active reference is listed.
    /// </summary>
    public Task<List<LigneStock>> GetReferencesAsync() => NiveauAsync(TypeNoeud.Reference,
        db => db.References.Where(r => r.Actif).OrderBy(r => r.Code).Select(r => new Noeud(r.Id, r.Code, r.Nom)), p => true);

    /// <summary>
    /// Each child level scopes the rolls with the parent's Portee. Every roll under that parent
    /// falls under one of its children, so the grouping by the child key loses none.
    /// </summary>
    public Task<List<LigneStock>> GetBallesAsync(int referenceId) => NiveauAsync(TypeNoeud.Balle,
        db => db.Balles.Where(b => b.ReferenceId == referenceId).OrderBy(b => b.DateReception).Select(b => new Noeud(b.Id, b.CodeBalle, b.CodeBalle)),
        Portee(TypeNoeud.Reference, referenceId));

    public Task<List<LigneStock>> GetGammesAsync(int balleId) => NiveauAsync(TypeNoeud.Gamme,
        db => db.Gammes.Where(g => g.BalleId == balleId).OrderBy(g => g.Nom).Select(g => new Noeud(g.Id, null, g.Nom)),
        Portee(TypeNoeud.Balle, balleId));

    public Task<List<LigneStock>> GetCouleursAsync(int gammeId) => NiveauAsync(TypeNoeud.Couleur,
        db => db.Couleurs.Where(c => c.GammeId == gammeId).OrderBy(c => c.Nom).Select(c => new Noeud(c.Id, c.Code, c.Nom)),
        Portee(TypeNoeud.Gamme, gammeId));

    /// <summary>
    /// Withdrawn rolls are hidden at the leaf level as well as in the totals.
    /// </summary>
    public Task<List<LigneStock>> GetRouleauxAsync(int couleurId) => NiveauAsync(TypeNoeud.Rouleau,
        db => db.Rouleaux.Where(r => r.CouleurId == couleurId && r.Statut != StatutRouleau.Retire).OrderBy(r => r.DateEntree)
            .Select(r => new Noeud(r.Id, r.CodeRouleau, r.CodeRouleau)),
        Portee(TypeNoeud.Couleur, couleurId));

    /// <summary>Éléments de tout niveau dont le code ou le nom contient le terme (casse ignorée).</summary>
    public async Task<List<LigneStock>> RechercherAsync(string terme)
    {
        // A blank term returns an empty list without touching the database.
        if (string.IsNullOrWhiteSpace(terme)) return [];
        // Both the term and the searched columns are lower-cased, which makes the match
        // case-insensitive.
        var t = terme.Trim().ToLower();
        // Five level queries run one after another, each in its own context. Results come in the
        // order references, bales, ranges, colours, rolls. Hits below the top level carry their
        // ReferenceId so the caller can place them. Each level loads every position, because p =>
        // true applies no scope.
        return
        [
            .. await NiveauAsync(TypeNoeud.Reference, db => db.References
                .Where(r => r.Actif && (r.Code.ToLower().Contains(t) || r.Nom.ToLower().Contains(t))).Select(r => new Noeud(r.Id, r.Code, r.Nom)), p => true),
            .. await NiveauAsync(TypeNoeud.Balle, db => db.Balles
                .Where(b => b.CodeBalle.ToLower().Contains(t)).Select(b => new Noeud(b.Id, b.CodeBalle, b.CodeBalle, b.ReferenceId)), p => true),
            .. await NiveauAsync(TypeNoeud.Gamme, db => db.Gammes
                .Where(g => g.Nom.ToLower().Contains(t)).Select(g => new Noeud(g.Id, null, g.Nom, g.Balle!.ReferenceId)), p => true),
            .. await NiveauAsync(TypeNoeud.Couleur, db => db.Couleurs
                .Where(c => c.Nom.ToLower().Contains(t) || c.Code!.ToLower().Contains(t)).Select(c => new Noeud(c.Id, c.Code, c.Nom, c.Gamme!.Balle!.ReferenceId)), p => true),
            .. await NiveauAsync(TypeNoeud.Rouleau, db => db.Rouleaux
                .Where(r => r.Statut != StatutRouleau.Retire && r.CodeRouleau.ToLower().Contains(t)).Select(r => new Noeud(r.Id, r.CodeRouleau, r.CodeRouleau, r.Couleur!.Gamme!.Balle!.ReferenceId)), p => true),
        ];
    }

    /// <summary>
    /// Loads the element with the ancestors its card shows, then adds remaining stock from
    /// Positions. An unknown id throws the localized "not found" error.
    /// </summary>
    public async Task<FicheDetail> GetFicheAsync(TypeNoeud type, int id)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var lignes = new List<LigneFiche>();
        // Doubles get two decimals and dates dd/MM/yyyy in French. Other values use ToString, and
        // null or blank text adds no line, so missing optional fields simply disappear from the
        // card.
        void Ajouter(string cle, object? valeur)
        {
            var texte = valeur switch
            {
                double d => d.ToString("N2", Fr),
                DateTime dt => dt.ToString("dd/MM/yyyy", Fr),
                _ => valeur?.ToString(),
            };
            if (!string.IsNullOrWhiteSpace(texte)) lignes.Add(new LigneFiche(Lang.Get(cle), texte));
        }
        string titre;
        string? photo;
        switch (type)
        {
            case TypeNoeud.Reference:
                var r = await db.References.Include(x => x.Categorie).FirstOrDefaultAsync(x => x.Id == id) ?? throw Introuvable();
                (titre, photo) = ($"{r.Code} · {r.Nom}", r.PhotoPath);
                Ajouter("Fiche_Code", r.Code); Ajouter("Fiche_Nom", r.Nom); Ajouter("Fiche_Categorie", r.Categorie?.Nom);
                Ajouter("Fiche_Matiere", r.Matiere); Ajouter("Fiche_Motif", r.Motif); Ajouter("Fiche_LargeurCm", r.LargeurCm);
                Ajouter("Fiche_GrammageGm2", r.GrammageGm2);
                break;
            case TypeNoeud.Balle:
                var b = await db.Balles.Include(x => x.Reference).Include(x => x.Fournisseur).FirstOrDefaultAsync(x => x.Id == id) ?? throw Introuvable();
                (titre, photo) = (b.CodeBalle, b.Reference?.PhotoPath);
                Ajouter("Type_Reference", b.Reference?.Code); Ajouter("Fiche_Fournisseur", b.Fournisseur?.Nom);
                Ajouter("Fiche_DateReception", b.DateReception); Ajouter("Fiche_Note", b.Note);
                break;
            case TypeNoeud.Gamme:
                var g = await db.Gammes.Include(x => x.Balle!.Reference).FirstOrDefaultAsync(x => x.Id == id) ?? throw Introuvable();
                (titre, photo) = (g.Nom, g.Balle?.Reference?.PhotoPath);
                Ajouter("Type_Balle", g.Balle?.CodeBalle); Ajouter("Fiche_Note", g.Note);
                break;
            case TypeNoeud.Couleur:
                var c = await db.Couleurs.Include(x => x.Gamme!.Balle!.Reference).FirstOrDefaultAsync(x => x.Id == id) ?? throw Introuvable();
                (titre, photo) = (c.Nom, c.PhotoPath ?? c.Gamme?.Balle?.Reference?.PhotoPath);
                Ajouter("Fiche_Code", c.Code); Ajouter("Type_Gamme", c.Gamme?.Nom); Ajouter("Type_Balle", c.Gamme?.Balle?.CodeBalle);
                break;
            default:
                // The default arm handles rolls; the photo falls back from the colour's own photo
                // to its reference's photo.
                var ro = await db.Rouleaux.Include(x => x.Couleur!.Gamme!.Balle!.Reference).FirstOrDefaultAsync(x => x.Id == id) ?? throw Introuvable();
                (titre, photo) = (ro.CodeRouleau, ro.Couleur?.PhotoPath ?? ro.Couleur?.Gamme?.Balle?.Reference?.PhotoPath);
                Ajouter("Type_Couleur", ro.Couleur?.Nom); Ajouter("Type_Balle", ro.Couleur?.Gamme?.Balle?.CodeBalle);
                Ajouter("Fiche_LongueurInitiale", ro.LongueurInitiale); Ajouter("Fiche_DateEntree", ro.DateEntree);
                // The status label key is built from the enum name, for example
                // "Statut_Disponible".
                Ajouter("Fiche_Emplacement", ro.Emplacement); Ajouter("Fiche_Statut", Lang.Get("Statut_" + ro.Statut));
                break;
        }
        // Stock lines come from non-withdrawn rolls only. A withdrawn roll's card therefore shows
        // 0.00 metres and 0 rolls; zero is not blank, so these lines still appear.
        var pos = await Positions(db).Where(Portee(type, id)).ToListAsync();
        Ajouter("Fiche_MetresRestants", pos.Sum(p => p.Metres));
        Ajouter("Fiche_Rouleaux", pos.Count);
        return new FicheDetail { Type = type, Id = id, Titre = titre, PhotoPath = photo, Lignes = lignes };
    }

    /// <summary>
    /// Returns the exception rather than throwing, so callers can use it after ?? throw.
    /// </summary>
    private static InvalidOperationException Introuvable() => new(Lang.Get("Stock_Introuvable"));

    /// <summary>
    /// Builds the reference sheet from the whole tree of its bales. Stock, ranges and valuation
    /// ignore withdrawn rolls, while arrivals and movements include them.
    /// </summary>
    public async Task<FicheReferenceDetail> GetFicheReferenceDetailAsync(int id)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // FindAsync does not filter on Actif, so an inactive reference still opens.
        var r = await db.References.FindAsync(id) ?? throw Introuvable();
        // Each bale is loaded with supplier, payments and its full range, colour and roll tree,
        // newest arrival first.
        var balles = await db.Balles.Where(b => b.ReferenceId == id).Include(b => b.Fournisseur).Include(b => b.Paiements)
            .Include(b => b.Gammes).ThenInclude(g => g.Couleurs).ThenInclude(c => c.Rouleaux)
            .OrderByDescending(b => b.DateReception).ToListAsync();
        var rouleaux = balles.SelectMany(b => b.Gammes).SelectMany(g => g.Couleurs).SelectMany(c => c.Rouleaux).ToList();
        // Total remaining metres of non-withdrawn rolls; it also serves as the denominator of each
        // range's share.
        var stock = rouleaux.Where(x => x.Statut != StatutRouleau.Retire).Sum(x => x.LongueurRestante);

        // Ranges from all bales are grouped by trimmed name ignoring case, so "Satin" in two bales
        // forms one row. Example: "satin" gets chip "SA", and 30 of 120 metres gives Part 0.25.
        var gammes = balles.SelectMany(b => b.Gammes).GroupBy(g => g.Nom.Trim(), StringComparer.OrdinalIgnoreCase).Select(gr =>
        {
            var couleurs = gr.SelectMany(g => g.Couleurs).ToList();
            var enStock = couleurs.SelectMany(c => c.Rouleaux).Where(x => x.Statut != StatutRouleau.Retire).ToList();
            var metres = enStock.Sum(x => x.LongueurRestante);
            return new GammeRefResume
            {
                Chip = gr.Key.Length <= 2 ? gr.Key.ToUpper() : gr.Key[..2].ToUpper(),
                Nom = gr.Key, Rouleaux = enStock.Count, Metres = metres, Part = stock > 0 ? metres / stock : 0,
                PhotoPath = couleurs.Select(c => c.PhotoPath).FirstOrDefault(p => p is not null),
                // La teinte de la gamme vient de sa première couleur, sinon de son propre nom.
                CouleurHex = TextureTissu.CouleurNomVersHex(couleurs.FirstOrDefault()?.Nom ?? gr.Key),
            };
        }).OrderByDescending(g => g.Metres).ToList();

        // Arrival metres sum initial lengths of all rolls, withdrawn ones included. PctRegle
        // clamps paid over total to 0..1, so 300 paid of 1200 gives 0.25. A bale with no purchase
        // total counts as fully paid.
        var arrivages = balles.Select(b => new ArrivageRefResume
        {
            BalleId = b.Id, CodeBalle = b.CodeBalle, Date = b.DateReception, Fournisseur = b.Fournisseur?.Nom ?? string.Empty,
            Metres = b.Gammes.SelectMany(g => g.Couleurs).SelectMany(c => c.Rouleaux).Sum(x => x.LongueurInitiale),
            PctRegle = b.MontantTotalAchat > 0 ? (double)Math.Clamp(b.MontantPaye / b.MontantTotalAchat, 0, 1) : 1,
        }).ToList();

        // Withdrawn rolls stay in this list, so their movements still show among the latest ones.
        var idsRouleaux = rouleaux.Select(x => x.Id).ToList();
        // Les 20 derniers mouvements suffisent à la fiche.
        var mouvements = (await db.MouvementsStock.Where(m => m.RouleauId != null && idsRouleaux.Contains(m.RouleauId.Value))
                .OrderByDescending(m => m.Date).Take(20).Include(m => m.Rouleau).ToListAsync())
            .Select(m => new MouvementRefResume { Date = m.Date, Type = m.Type, CodeRouleau = m.Rouleau!.CodeRouleau, Metres = m.QuantiteMetres, Motif = m.Motif })
            .ToList();

        // Ventes de la référence : lignes visant la référence, un de ses rouleaux ou une de ses couleurs.
        var idsCouleurs = balles.SelectMany(b => b.Gammes).SelectMany(g => g.Couleurs).Select(c => c.Id).ToList();
        // Windows run up to the start of tomorrow with an exclusive end, so they include all of
        // today; 60 days of lines are loaded.
        var demain = DateTime.Today.AddDays(1);
        var debut = demain.AddDays(-60);
        // Cancelled sales are skipped, and quantities are net of returns. A line is read once even
        // when it matches several conditions.
        var ventes = await db.LignesVente
            .Where(l => l.Vente!.Statut != StatutVente.Annulee && l.Vente.Date >= debut
                && (l.ReferenceId == id || (l.RouleauId != null && idsRouleaux.Contains(l.RouleauId.Value))
                    || (l.CouleurId != null && idsCouleurs.Contains(l.CouleurId.Value))))
            .Select(l => new { l.Vente!.Date, Metres = l.QuantiteMetres - l.QuantiteRetournee }).ToListAsync();
        // Half-open interval, from du inclusive to au exclusive.
        double Vendu(DateTime du, DateTime au) => ventes.Where(v => v.Date >= du && v.Date < au).Sum(v => v.Metres);
        // v30 covers the last 30 days; avant covers the 30 days before that, back to the start of
        // the loaded range.
        var v30 = Vendu(demain.AddDays(-30), demain);
        var avant = Vendu(debut, demain.AddDays(-30));
        // Huit semaines, la dernière finissant aujourd'hui.
        var semaines = Enumerable.Range(0, 8).Select(i => Vendu(demain.AddDays(7 * (i - 8)), demain.AddDays(7 * (i - 7)))).ToList();
        // Week i runs from demain-7(8-i) to demain-7(7-i): i=0 covers days 56 to 49 before
        // tomorrow, and i=7 covers the last seven days.
        var max = semaines.Max();

        // DeltaPct is null when the previous 30 days had no sales; 150 against 100 gives 50.
        // Ratios scale each week to the largest one and stay 0 when nothing sold.
        return new FicheReferenceDetail
        {
            Id = r.Id, Code = r.Code, Nom = r.Nom, PhotoPath = r.PhotoPath,
            CouleurHex = TextureTissu.CouleurHexPour(r.Code, r.Nom, r.CouleurHex),
            Gammes = gammes, Arrivages = arrivages, Mouvements = mouvements,
            StockRestant = stock, Rouleaux = rouleaux.Count(x => x.Statut != StatutRouleau.Retire),
            ValeurTotale = (decimal)stock * (r.PrixAchatMetreIndicatif ?? 0),
            Ventes30j = v30, DeltaPct = avant > 0 ? (v30 - avant) / avant * 100 : null,
            SparkRatios = semaines.Select(s => max > 0 ? s / max : 0).ToList(),
        };
    }

    /// <summary>
    /// Sets the photo on every colour of that name under the reference, across all its bales. The
    /// name is matched ignoring case, and only the input is trimmed. No match changes nothing.
    /// </summary>
    public async Task DefinirPhotoCouleurAsync(int referenceId, string couleurNom, string photoPath)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var nom = couleurNom.Trim().ToLower();
        await db.Couleurs.Where(c => c.Gamme!.Balle!.ReferenceId == referenceId && c.Nom.ToLower() == nom)
            .ExecuteUpdateAsync(s => s.SetProperty(c => c.PhotoPath, photoPath));
    }

    public async Task<List<ItemSelection>> GetReferencesSelectionAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return await db.References.Where(r => r.Actif).OrderBy(r => r.Code)
            .Select(r => new ItemSelection { Id = r.Id, Libelle = r.Code + " · " + r.Nom }).ToListAsync();
    }

    /// <summary>Couleurs de la référence qui ont au moins un rouleau disponible.</summary>
    public async Task<List<ItemSelection>> GetCouleursParReferenceAsync(int referenceId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The same colour name in two bales appears twice, told apart by the bale code in the
        // label.
        return await db.Couleurs
            .Where(c => c.Gamme!.Balle!.ReferenceId == referenceId && c.Rouleaux.Any(r => r.Statut == StatutRouleau.Disponible && r.LongueurRestante > 0))
            .OrderBy(c => c.Nom).Select(c => new ItemSelection { Id = c.Id, Libelle = c.Nom + " · " + c.Gamme!.Balle!.CodeBalle }).ToListAsync();
    }

    public async Task<List<ItemSelection>> GetRouleauxDisponiblesAsync(int couleurId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Oldest rolls come first because Disponibles orders by entry date; the length is
        // formatted in French with two decimals.
        return (await Disponibles(db).Where(r => r.CouleurId == couleurId).ToListAsync())
            .Select(r => new ItemSelection { Id = r.Id, Libelle = $"{r.CodeRouleau} · {r.LongueurRestante.ToString("N2", Fr)} {Lang.Metre}" }).ToList();
    }

    public async Task<List<RouleauDisponible>> GetRouleauxDisponiblesParReferenceAsync(int referenceId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Only Disponible rolls with metres left are returned, oldest first, for every colour of
        // the reference.
        return await Disponibles(db).Where(r => r.Couleur!.Gamme!.Balle!.ReferenceId == referenceId)
            .Select(r => new RouleauDisponible
            {
                RouleauId = r.Id, CouleurId = r.CouleurId, CouleurNom = r.Couleur!.Nom, CodeRouleau = r.CodeRouleau,
                Longueur = r.LongueurRestante, DateEntree = r.DateEntree,
            }).ToListAsync();
    }

    /// <summary>Rouleaux en statut Disponible qui ont encore des mètres, les plus anciens d'abord.</summary>
    private static IQueryable<Rouleau> Disponibles(ObdatixDbContext db)
        => db.Rouleaux.Where(r => r.Statut == StatutRouleau.Disponible && r.LongueurRestante > 0).OrderBy(r => r.DateEntree);

    /// <summary>
    /// Sums in memory over all non-withdrawn rolls; rolls whose reference has no indicative price
    /// add 0.
    /// </summary>
    public async Task<decimal> GetValeurStockTotaleAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return (await Positions(db).ToListAsync()).Sum(p => p.Valeur);
    }
}
