/*
 * Entity for a named group of colours that belongs to one bale.
 */
namespace Obdatix.App.Models;

public class Gamme
{
    public int Id { get; set; }
    /// <summary>
    /// This is required, so every gamme has exactly one owning bale.
    /// </summary>
    public int BalleId { get; set; }
    public Balle? Balle { get; set; }
    public string Nom { get; set; } = string.Empty;
    public string? Note { get; set; }
    /// <summary>Couleurs (= codes couleur) regroupées dans cette gamme.</summary>
    public ICollection<Couleur> Couleurs { get; set; } = new List<Couleur>();
}
