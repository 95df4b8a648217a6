/*
 * Entity for a colour inside a gamme, holding an alert threshold, an optional photo and its rolls.
 */
namespace Obdatix.App.Models;

using System.ComponentModel.DataAnnotations.Schema;

public class Couleur
{
    public int Id { get; set; }
    public int GammeId { get; set; }
    public Gamme? Gamme { get; set; }
    public string Nom { get; set; } = string.Empty;
    public string? Code { get; set; }
    public double SeuilAlerteMetres { get; set; } = 0;
    public string? PhotoPath { get; set; }
    public ICollection<Rouleau> Rouleaux { get; set; } = new List<Rouleau>();

    /// <summary>
    /// Sums the remaining metres of the loaded rolls, skipping those with status Retire. For
    /// example, rolls with 30 and 20 metres plus a retired roll give 50.
    /// </summary>
    [NotMapped]
    public double LongueurRestante => Rouleaux
        .Where(r => r.Statut != StatutRouleau.Retire)
        .Sum(r => r.LongueurRestante);
}
