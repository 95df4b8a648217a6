/*
 * Plain settings bag that UiSettingsStore loads from and saves to ui.json with System.Text.Json;
 * the defaults below apply when the file is missing or unreadable.
 */
namespace Obdatix.App.Services;

/// <summary>Réglages d'interface enregistrés sur ce poste.</summary>
public class UiSettings
{
    public bool SidebarReduite { get; set; }
    public bool OnboardingFait { get; set; }
    public bool SaisieEssaiFaite { get; set; }
    public bool CaisseConsultee { get; set; }
    public bool ChecklistMasquee { get; set; }
    public bool AbonnementsMasque { get; set; }
    public bool RemerciementAffiche { get; set; }
    public int NbLancements { get; set; }
    /// <summary>
    /// Stays null until UiSettingsStore.ObtenirInstallationId creates a Guid and saves it.
    /// </summary>
    public Guid? InstallationId { get; set; }
    public string? ImprimanteTicket { get; set; }
    public bool OuvrirTiroir { get; set; }
    public string Langue { get; set; } = "fr";
    public int LargeurPapierMm { get; set; } = 80;
    public bool CouperPapier { get; set; } = true;
}
