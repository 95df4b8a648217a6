namespace Obdatix.App.ViewModels;

/// <summary>Un arrivage (balle) d'une référence.</summary>
public class ArrivageRefResume
{
    public int BalleId { get; init; }
    public string CodeBalle { get; init; } = string.Empty;
    public DateTime Date { get; init; }
    public string Fournisseur { get; init; } = string.Empty;
    /// <summary>Mètres reçus (longueurs initiales des rouleaux).</summary>
    public double Metres { get; init; }
    /// <summary>Part réglée du montant de la balle (acompte compris), entre 0 et 1.</summary>
    public double PctRegle { get; init; }
}
