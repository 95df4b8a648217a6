/*
 * Works out the setup checklist from database contents and local settings, and saves the flags for
 * the cash screen visit and a hidden checklist in the local settings.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Étapes de mise en route, lues dans la base et dans les réglages du poste.</summary>
public class PremiersPasService(IDbContextFactory<ObdatixDbContext> fabrique) : IPremiersPasService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<EtatPremiersPas> EvaluerAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // The queries are awaited one after another because a single context can run only one
        // operation at a time; the shop step counts as done once any settings row has a name.
        var faits = new Dictionary<CibleChecklist, bool>
        {
            [CibleChecklist.Boutique] = await db.ParametresSociete.AnyAsync(p => p.Nom != ""),
            [CibleChecklist.Reference] = await db.References.AnyAsync(),
            [CibleChecklist.Balle] = await db.Balles.AnyAsync(),
            [CibleChecklist.Vente] = await db.Ventes.AnyAsync(),
            [CibleChecklist.Caisse] = UiSettingsStore.Courant.CaisseConsultee,
        };
        return new EtatPremiersPas
        {
            Etapes = faits.Select(f => new EtapePremiersPas
                { Cible = f.Key, Libelle = Lang.Get($"PremiersPas_{f.Key}"), Fait = f.Value }).ToList(),
        };
    }

    public void MarquerCaisseConsultee()
    {
        UiSettingsStore.Courant.CaisseConsultee = true;
        UiSettingsStore.Enregistrer();
    }

    public void Masquer()
    {
        UiSettingsStore.Courant.ChecklistMasquee = true;
        UiSettingsStore.Enregistrer();
    }

    public bool EstMasquee => UiSettingsStore.Courant.ChecklistMasquee;
}
