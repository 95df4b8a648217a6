/*
 * Drives a window that shows one stored sale: it loads the sale by id, fills header texts and a
 * collection of display rows, and lets the user return part of a selected row, reprint the
 * document or close the window. InitialiserAsync must run first, because it stores the id that
 * ChargerAsync reuses on every reload. After each successful return, the whole sale is reloaded
 * from the service so the rows show updated net quantities. LigneDetailVM formats each line once
 * and computes the quantity still returnable.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>
/// Consultation d'une vente existante : métadonnées, lignes, et gestion des retours.
/// </summary>
public partial class VenteDetailViewModel : ObservableObject
{
    /// <summary>
    /// Fixed French culture so "N2" formats the same on any machine, with a comma as the decimal
    /// separator, e.g. 1234.5 gives "1 234,50".
    /// </summary>
    private static readonly System.Globalization.CultureInfo Fr = System.Globalization.CultureInfo.GetCultureInfo("fr-FR");

    private readonly IVenteService _venteService;
    private readonly IDialogService _dialogService;
    private int _venteId;
    /// <summary>
    /// Last loaded sale; stays null until a load finds one, and while null ReimprimerAsync does
    /// nothing.
    /// </summary>
    private Vente? _vente;

    [ObservableProperty] private string _numero = string.Empty;
    [ObservableProperty] private string _entete = string.Empty;
    [ObservableProperty] private string _totalTexte = string.Empty;
    [ObservableProperty] private LigneDetailVM? _ligneSelectionnee;
    [ObservableProperty] private double _quantiteRetour;
    [ObservableProperty] private string? _motifRetour;
    [ObservableProperty] private string? _messageStatut;

    /// <summary>True once le moindre retour a été enregistré (la fenêtre parente peut raffraîchir le stock).</summary>
    public bool AEuLieuRetour { get; private set; }

    public ObservableCollection<LigneDetailVM> Lignes { get; } = new();

    /// <summary>Demandée quand on ferme la fenêtre via la carte elle-même (pas le bouton X Windows).</summary>
    public event Action? Fermer;

    public VenteDetailViewModel(IVenteService venteService, IDialogService dialogService)
    {
        _venteService = venteService;
        _dialogService = dialogService;
    }

    public async Task InitialiserAsync(int venteId)
    {
        _venteId = venteId;
        await ChargerAsync();
    }

    private async Task ChargerAsync()
    {
        _vente = await _venteService.GetVenteAsync(_venteId);
        // When no sale is found, the texts and rows keep their previous values.
        if (_vente == null) return;

        Numero = _vente.Numero;
        var libelleType = _vente.Type == TypeVente.Gros ? Lang.Get("Vente_FactureGros") : Lang.Get("Vente_TicketDetail");
        var client = _vente.Client?.Nom ?? Lang.Get("Commun_ClientPassage");
        Entete = $"{libelleType} · {_vente.Date:dd/MM/yyyy HH:mm} · {client}";
        TotalTexte = $"{Lang.Get("Vente_TotalTTC")} : {_vente.MontantTTC.ToString("N2", Fr)} {Lang.Devise}";

        // Cleared before refilling so a reload after a return replaces the rows instead of
        // appending duplicates.
        Lignes.Clear();
        foreach (var l in _vente.Lignes)
            Lignes.Add(new LigneDetailVM(l));
    }

    [RelayCommand]
    private async Task RetournerAsync()
    {
        // Reset first so a message from an earlier attempt does not linger.
        MessageStatut = null;
        if (LigneSelectionnee == null)
        {
            MessageStatut = Lang.Get("Msg_SelLigneRetour");
            return;
        }
        // The quantity must be positive and no more than the net quantity left; e.g. with 10 m
        // sold and 4 m already returned, up to 6 m is accepted.
        if (QuantiteRetour <= 0 || QuantiteRetour > LigneSelectionnee.QuantiteNette)
        {
            MessageStatut = string.Format(Lang.Get("Msg_QuantiteRetourInvalide"),
                LigneSelectionnee.QuantiteNette.ToString("N2", Fr), Lang.Metre);
            return;
        }

        try
        {
            await _venteService.RetournerLigneAsync(LigneSelectionnee.Id, QuantiteRetour, MotifRetour);
            // Set before the reload, so it stays true even if reloading then throws.
            AEuLieuRetour = true;
            QuantiteRetour = 0;
            MotifRetour = null;
            await ChargerAsync();
            MessageStatut = Lang.Get("Msg_RetourEnregistre");
        }
        catch (Exception ex)
        {
            // Failures from the return or from the reload land here; the entered quantity and
            // reason are only cleared after a successful return.
            MessageBox.Show(ex.Message, Lang.Get("Msg_Erreur"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    [RelayCommand]
    private async Task ReimprimerAsync()
    {
        if (_vente != null)
            await _dialogService.AfficherDocumentAsync(_vente);
    }

    [RelayCommand]
    private void FermerFenetre() => Fermer?.Invoke();
}

/// <summary>
/// Une ligne de vente préparée pour l'affichage (aucun calcul monétaire ne se fait en XAML).
/// </summary>
public class LigneDetailVM
{
    private static readonly System.Globalization.CultureInfo Fr = System.Globalization.CultureInfo.GetCultureInfo("fr-FR");

    public int Id { get; }
    public string Designation { get; }
    public string QuantiteTexte { get; }
    public string PrixTexte { get; }
    public string MontantTexte { get; }
    public string RetourTexte { get; }
    public double QuantiteNette { get; }

    public LigneDetailVM(LigneVente l)
    {
        Id = l.Id;
        Designation = l.Designation;
        QuantiteTexte = $"{l.QuantiteMetres.ToString("N2", Fr)} m";
        PrixTexte = l.PrixMetre.ToString("N2", Fr);
        MontantTexte = $"{l.MontantLigne.ToString("N2", Fr)} {Lang.Devise}";
        // Sold minus already returned; this is the upper bound that RetournerAsync checks.
        QuantiteNette = l.QuantiteMetres - l.QuantiteRetournee;
        // A dash is shown when nothing has been returned.
        RetourTexte = l.QuantiteRetournee > 0
            ? $"{Lang.Get("Vente_Retourne")} {l.QuantiteRetournee.ToString("N2", Fr)} {Lang.Metre}"
            : "—";
    }
}
