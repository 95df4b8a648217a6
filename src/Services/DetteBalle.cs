namespace Obdatix.App.Services;

/// <summary>Une balle qui reste à payer au fournisseur.</summary>
public class DetteBalle
{
    public int BalleId { get; init; }
    public string CodeBalle { get; init; } = string.Empty;
    public int FournisseurId { get; init; }
    public string FournisseurNom { get; init; } = string.Empty;
    public decimal MontantTotal { get; init; }
    public decimal MontantPaye { get; init; }
    public decimal Reste { get; init; }
    /// <summary>La première échéance non payée, null quand il n'y en a pas.</summary>
    public DateTime? ProchaineEcheance { get; init; }
    public decimal? ProchaineEcheanceMontant { get; init; }
    public bool EnRetard { get; init; }
}
