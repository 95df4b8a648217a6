using System.Globalization;
using Obdatix.App.Models;

namespace Obdatix.App.ViewModels;

/// <summary>Une ligne d'une vente entrée sur la page Ventes (état modifiable).</summary>
public class LigneVenteVM
{
    public int? RouleauId { get; init; }
    public int? CouleurId { get; init; }
    public int? ReferenceId { get; init; }
    public string Designation { get; init; } = string.Empty;
    public double QuantiteMetres { get; init; }
    public decimal PrixMetre { get; init; }
    public decimal PrixAchatSnapshot { get; init; }
    public string? Lot { get; init; }

    /// <summary>
    /// Quantity is a double and is converted to decimal before multiplying; for example 2.5 m at
    /// 12.40 gives 31.00.
    /// </summary>
    public decimal MontantLigne => (decimal)QuantiteMetres * PrixMetre;

    // ── Affichages déjà formatés (utilisés par la grille de la nouvelle vente) ──
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");
    /// <summary>
    /// Always uses fr-FR whatever the machine culture, so 1234.5 shows as "1 234,50 m" with a space
    /// group separator and a comma decimal.
    /// </summary>
    public string QuantiteTexte => QuantiteMetres.ToString("N2", Fr) + " m";
    public string PrixTexte => PrixMetre.ToString("N2", Fr);
    /// <summary>
    /// The amount is formatted from the unrounded product, so N2 rounds it for display only.
    /// </summary>
    public string MontantTexte => MontantLigne.ToString("N2", Fr) + " " + Obdatix.App.Resources.Lang.Devise;
}
