using Wpf.Ui.Controls;

namespace Obdatix.App.ViewModels;

/// <summary>
/// Une section possible de la fenêtre principale : son libellé selon le rôle (CleLibelleEmploye null =
/// cachée à l'employé), son icône, la création de son modèle de vue et son premier chargement.
/// </summary>
public record SectionShell(string Section, string CleLibelle, string? CleLibelleEmploye, SymbolRegular Icone,
    Func<IServiceProvider, object> Creer, Func<object, Task> Charger)
{
    /// <summary>Section dont le modèle de vue T vient de la composition.</summary>
    public static SectionShell De<T>(string section, string cleLibelle, string? cleLibelleEmploye,
        SymbolRegular icone, Func<T, Task> charger) where T : class
        => new(section, cleLibelle, cleLibelleEmploye, icone,
            sp => sp.GetService(typeof(T)) ?? throw new InvalidOperationException(typeof(T).Name),
            vm => charger((T)vm));
}
