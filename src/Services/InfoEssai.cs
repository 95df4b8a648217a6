namespace Obdatix.App.Services;

/// <summary>État de l'essai.</summary>
public class InfoEssai
{
}
