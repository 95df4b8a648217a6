/*
 * Groups one color's rolls for selection. ToutSelectionne is a tri-state value read from each
 * roll's EstSelectionne: false when none is selected (including an empty list), true when all are,
 * null otherwise. ToutSelectionne raises no change notification of its own. RafraichirSousTotal
 * rebuilds the count-and-length subtitle and re-announces ToutSelectionne, so call it after any
 * roll selection changes.
 */
using System.Collections.ObjectModel;
using System.Globalization;

namespace Obdatix.App.ViewModels.Lot;

public partial class CouleurLotVM : ObservableObject
{
    public int CouleurId { get; init; }

    public string Libelle { get; init; } = string.Empty;

    public ObservableCollection<RouleauLotVM> Rouleaux { get; } = new();

    /// <summary>
    /// Case à cocher « tout sélectionner ». Null = état indéterminé.
    /// </summary>
    public bool? ToutSelectionne
    {
        get
        {
            var nb = Rouleaux.Count(r => r.EstSelectionne);
            if (nb == 0) return false;
            if (nb == Rouleaux.Count) return true;
            return null;
        }
        set
        {
            // Setting null counts as false, so an indeterminate box clears every roll.
            var etat = value == true;
            foreach (var r in Rouleaux)
                r.EstSelectionne = etat;
        }
    }

    [ObservableProperty] private string _sousTotalTexte = string.Empty;

    public void RafraichirSousTotal()
    {
        var sel = Rouleaux.Where(r => r.EstSelectionne).ToList();
        var longueur = sel.Sum(r => r.Longueur);
        // For example, 2 of 5 rolls selected gives "2 / 5 — " plus their summed length, formatted
        // with two decimals and a comma, and the localized meter unit.
        SousTotalTexte = $"{sel.Count} / {Rouleaux.Count} — {longueur.ToString("N2", Fr)} {Resources.Lang.Metre}";
        OnPropertyChanged(nameof(ToutSelectionne));
    }

    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");
}
