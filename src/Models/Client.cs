namespace Obdatix.App.Models;

using System.ComponentModel.DataAnnotations.Schema;

public class Client
{
    public int Id { get; set; }
    public string Nom { get; set; } = string.Empty;
    public string? Telephone { get; set; }
    public string? Adresse { get; set; }
    public string? Note { get; set; }
    public DateTime DateCreation { get; set; } = DateTime.Now;
    public ICollection<Vente> Ventes { get; set; } = new List<Vente>();

    /// <summary>Crédit en cours du client (calculé, pas stocké).</summary>
    [NotMapped] public decimal CreditEnCours { get; set; }
    /// <summary>
    /// The half-cent threshold ignores rounding leftovers, so 0.004 of credit shows as none.
    /// </summary>
    [NotMapped] public bool ACredit => CreditEnCours > 0.005m;

    /// <summary>Initiales calculées depuis Nom, affichées dans l'avatar.</summary>
    [NotMapped] public string Initiales => Avatar.Initiales(Nom);
}
