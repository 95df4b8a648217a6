/*
 * Entity for a named category that groups references.
 */
namespace Obdatix.App.Models;

public class Categorie
{
    public int Id { get; set; }
    public string Nom { get; set; } = string.Empty;
    public ICollection<Reference> References { get; set; } = new List<Reference>();
}
