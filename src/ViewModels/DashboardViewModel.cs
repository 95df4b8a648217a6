using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Tableau de bord : chiffres, objectif du mois, ventes des sept jours, alertes, premiers pas.</summary>
public partial class DashboardViewModel(IDashboardService dashboard, IPremiersPasService premiersPas)
    : ObservableObject, IRafraichissable
{
    [ObservableProperty] private DashboardData? _donnees;
    [ObservableProperty] private List<BarreJour> _barres = [];
    [ObservableProperty] private EtatPremiersPas? _premiersPas;
    [ObservableProperty] private bool _checklistVisible;

    public async Task ChargerAsync()
    {
        var d = await dashboard.ChargerAsync();
        var max = d.Ventes7Jours.Select(v => v.Montant).DefaultIfEmpty().Max();
        // La plus haute barre fait 120 px ; un jour sans vente (ou de retours seulement) reste à plat.
        Barres = d.Ventes7Jours.Select(v => new BarreJour(v.Jour.ToString("ddd dd"),
            max > 0 ? (double)(Math.Max(0, v.Montant) / max) * 120 : 0)).ToList();
        Donnees = d;
        PremiersPas = await premiersPas.EvaluerAsync();
        ChecklistVisible = !premiersPas.EstMasquee && !PremiersPas.ToutFait;
    }

    public Task RafraichirAsync() => ChargerAsync();

    [RelayCommand]
    private void MasquerChecklist()
    {
        premiersPas.Masquer();
        ChecklistVisible = false;
    }
}

/// <summary>Une barre du graphique des ventes des sept derniers jours.</summary>
public record BarreJour(string Jour, double Hauteur);
