namespace Obdatix.App.Services;

/// <summary>État de la liste des premiers pas.</summary>
public class EtatPremiersPas
{
}
