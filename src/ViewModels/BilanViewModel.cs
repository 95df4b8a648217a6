using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Bilan d'une semaine, d'un mois ou d'une année ; export PDF et tableur.</summary>
public partial class BilanViewModel(IBilanService bilans, IDocumentService documents) : ObservableObject
{
    /// <summary>Les trois périodes qui contiennent la date choisie, avec leur libellé.</summary>
    [ObservableProperty] private List<OptionPeriode> _periodes = [];
    [ObservableProperty] private PeriodeBilan _periode = PeriodeBilan.Mois;
    [ObservableProperty] private DateTime _date = DateTime.Today;
    [ObservableProperty] private BilanResultat? _resultat;
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        var d = Date.Date;
        Periodes =
        [
            new(PeriodeBilan.Semaine, $"{Lang.Get("Bilan_Semaine")} {d.AddDays(-(((int)d.DayOfWeek + 6) % 7)):dd/MM/yyyy}"),
            new(PeriodeBilan.Mois, $"{Lang.Get("Bilan_Mois")} {d:MM/yyyy}"),
            new(PeriodeBilan.Annee, $"{Lang.Get("Bilan_Annee")} {d:yyyy}"),
        ];
        // La liste déroulante, dont les éléments viennent d'être remplacés, reprend la période choisie.
        OnPropertyChanged(nameof(Periode));
        var periode = Periode;
        var resultat = await bilans.CalculerAsync(periode, d);
        // Un calcul dépassé par un choix plus récent est ignoré.
        if (periode != Periode || d != Date.Date) return;
        Resultat = resultat;
    }

    async partial void OnPeriodeChanged(PeriodeBilan value) => await ChargerAsync();
    async partial void OnDateChanged(DateTime value) => await ChargerAsync();

    [RelayCommand]
    private Task ExporterPdfAsync() => ExporterAsync(documents.GenererBilanPdfAsync);

    [RelayCommand]
    private Task ExporterTableurAsync() => ExporterAsync(documents.GenererBilanExcelAsync);

    private async Task ExporterAsync(Func<BilanResultat, Task<string>> generer)
    {
        if (Resultat is null) return;
        try { DocumentOuvert.Ouvrir(await generer(Resultat)); }
        catch (Exception ex) { Message = ex.Message; }
    }
}
