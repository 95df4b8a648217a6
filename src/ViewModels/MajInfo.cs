namespace Obdatix.App.ViewModels;

/// <summary>Mise à jour proposée par le cloud.</summary>
public class MajInfo
{
}
