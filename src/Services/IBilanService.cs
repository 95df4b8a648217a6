namespace Obdatix.App.Services;

/// <summary>Calcul du bilan sur une période.</summary>
public interface IBilanService
{
    /// <summary>
    /// dateReference picks which period of the given kind is computed.
    /// </summary>
    Task<BilanResultat> CalculerAsync(PeriodeBilan periode, DateTime dateReference);
}
