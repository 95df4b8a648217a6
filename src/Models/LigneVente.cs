namespace Obdatix.App.Models;

using System.ComponentModel.DataAnnotations.Schema;

public class LigneVente
{
    public int Id { get; set; }
    public int VenteId { get; set; }
    public Vente? Vente { get; set; }
    /// <summary>
    /// Either a roll, a colour or a reference identifies what is sold; all three are nullable.
    /// </summary>
    public int? RouleauId { get; set; }
    public Rouleau? Rouleau { get; set; }
    /// <summary>Renseigné seulement si la ligne vise une couleur de stock contingent.</summary>
    public int? CouleurId { get; set; }
    /// <summary>Renseigné seulement si la ligne vise une référence (service, rouleau libre, cliquage).</summary>
    public int? ReferenceId { get; set; }
    public string Designation { get; set; } = string.Empty;
    public double QuantiteMetres { get; set; }
    public decimal PrixMetre { get; set; }
    /// <summary>Prix d'achat snapshot au moment de la vente.</summary>
    public decimal PrixAchatIndicatifSnapshot { get; set; }
    public decimal MontantLigne { get; set; }

    // Retours
    public double QuantiteRetournee { get; set; }
    public StatutLigneVente Statut { get; set; }
    public ICollection<Retour> Retours { get; set; } = new List<Retour>();

    /// <summary>
    /// Sold metres minus returned metres, e.g. 10 sold and 3 returned give 7.
    /// </summary>
    [NotMapped] public double QuantiteNette => QuantiteMetres - QuantiteRetournee;
}
