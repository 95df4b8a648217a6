/*
 * Observable name and checked state for one selectable color chip.
 */
namespace Obdatix.App.ViewModels.Reception;

public partial class CouleurChipVM : ObservableObject
{
    [ObservableProperty] private string _nom = string.Empty;
    [ObservableProperty] private bool _estCochee;
}
