namespace Obdatix.App.Models;

public class ParametresSociete
{
    /// <summary>
    /// Company settings, with legal identifiers stored as free text.
    /// </summary>
    public int Id { get; set; }
    public string Nom { get; set; } = string.Empty;
    public string? Adresse { get; set; }
    public string? Telephone { get; set; }
    public string? Email { get; set; }
    /// <summary>
    /// Default rate applied to new sales; each sale keeps its own TauxTva.
    /// </summary>
    public decimal TauxTvaParDefaut { get; set; }
    public string? NIF { get; set; }
    public string? RC { get; set; }
    public string? NIS { get; set; }
    public string? AI { get; set; }

    /// <summary>Objectif de chiffre d'affaires mensuel affiché sur le tableau de bord, null tant qu'aucun objectif n'est saisi.</summary>
    public decimal? ObjectifCaMensuel { get; set; }

    /// <summary>Jour du mois où les salaires sont réputés versés, null tant que non activé.</summary>
    public int? JourPaie { get; set; }
}
