/*
 * One planned payment, whose due date defaults to one month after the day each instance is
 * created.
 */
namespace Obdatix.App.ViewModels.Reception;

public partial class EcheanceLigneVM : ObservableObject
{
    [ObservableProperty] private DateTime _dateEcheance = DateTime.Today.AddMonths(1);
    [ObservableProperty] private decimal _montantPrevu;
}
