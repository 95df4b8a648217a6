using Obdatix.App.Services;
namespace Obdatix.App.ViewModels;

/// <summary>Une période proposée dans la liste déroulante (ex. « Mois — Mai 2026 »).</summary>
public record OptionPeriode(PeriodeBilan Periode, string Libelle);
