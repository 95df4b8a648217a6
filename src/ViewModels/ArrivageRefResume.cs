namespace Obdatix.App.ViewModels;

/// <summary>Un arrivage (balle) d'une référence.</summary>
public class ArrivageRefResume
{
}
