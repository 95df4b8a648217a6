/*
 * Entity for a physical roll of one colour, tracking its initial and remaining length, location,
 * status and stock movements.
 */
namespace Obdatix.App.Models;

public class Rouleau
{
    public int Id { get; set; }
    public string CodeRouleau { get; set; } = string.Empty;
    public int CouleurId { get; set; }
    public Couleur? Couleur { get; set; }
    public double LongueurInitiale { get; set; }
    /// <summary>
    /// Counted in Couleur.LongueurRestante unless the roll's status is Retire.
    /// </summary>
    public double LongueurRestante { get; set; }
    public DateTime DateEntree { get; set; } = DateTime.Now;
    public string? Emplacement { get; set; }
    public StatutRouleau Statut { get; set; }
    public ICollection<MouvementStock> Mouvements { get; set; } = new List<MouvementStock>();
}
