namespace Obdatix.App.Services;

/// <summary>File des demandes d'essai pas encore envoyées.</summary>
public class EssaiFileEnvoi
{
}
