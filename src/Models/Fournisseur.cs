namespace Obdatix.App.Models;

using System.ComponentModel.DataAnnotations.Schema;

public class Fournisseur
{
    public int Id { get; set; }
    public string Nom { get; set; } = string.Empty;
    public string? Telephone { get; set; }
    public string? Contact { get; set; }
    public string? Adresse { get; set; }
    public string? Note { get; set; }
    public ICollection<Balle> Balles { get; set; } = new List<Balle>();

    /// <summary>Dette en cours envers le fournisseur (calculée, pas stockée).</summary>
    [NotMapped] public decimal DetteEnCours { get; set; }
    /// <summary>
    /// The half-cent threshold keeps rounding leftovers from showing as debt.
    /// </summary>
    [NotMapped] public bool ADette => DetteEnCours > 0.005m;

    /// <summary>Initiales calculées depuis Nom, affichées dans l'avatar.</summary>
    [NotMapped] public string Initiales => Avatar.Initiales(Nom);
}
