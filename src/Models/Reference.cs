/*
 * Entity for a catalogue reference, holding a code, a name, an optional category, physical specs,
 * an indicative purchase price per metre, a photo and an active flag. It also lists the bales
 * received for it.
 */
namespace Obdatix.App.Models;

public class Reference
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Nom { get; set; } = string.Empty;
    public int? CategorieId { get; set; }
    public Categorie? Categorie { get; set; }
    public double? LargeurCm { get; set; }
    public double? GrammageGm2 { get; set; }
    public string? Motif { get; set; }
    /// <summary>
    /// Null when no indicative purchase price has been entered.
    /// </summary>
    public decimal? PrixAchatMetreIndicatif { get; set; }
    public string? PhotoPath { get; set; }
    /// <summary>
    /// Defaults to true, so a new reference starts out active.
    /// </summary>
    public bool Actif { get; set; } = true;
    public DateTime DateCreation { get; set; } = DateTime.Now;

    public string? Matiere { get; set; }
    public string? CouleurHex { get; set; }
    /// <summary>Seuil cumulé (mètres) des restes physiques pour déclencher une alerte réappro.</summary>
    public double SeuilAlerteMetres { get; set; } = 0;
    public ICollection<Balle> Balles { get; set; } = new List<Balle>();
}
