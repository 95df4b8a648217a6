namespace Obdatix.App.ViewModels;

/// <summary>Section du shell qui sait se recalculer.</summary>
public interface IRafraichissable
{
    /// <summary>Tire les données puis met à jour l'écran.</summary>
    Task RafraichirAsync();
}
