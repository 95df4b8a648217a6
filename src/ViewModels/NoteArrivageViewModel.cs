using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Obdatix.App.Services;


namespace Obdatix.App.ViewModels;

/// <summary>
/// ViewModel de la fenêtre de note d'arrivage. La note est portée par la <b>balle</b> :
/// pour un arrivage composé de plusieurs balles, chaque balle peut avoir sa propre note.
/// </summary>
public partial class NoteArrivageViewModel : ObservableObject
{
    private readonly IReceptionService _receptionService;
    private int _balleId;

    public NoteArrivageViewModel(IReceptionService receptionService)
    {
        _receptionService = receptionService;
    }

    [ObservableProperty] private string? _note;
    [ObservableProperty] private bool _occupe;

    /// <summary>Déclenché par la vue pour fermer la modale (true = note enregistrée, false = annulation).</summary>
    public event Action<bool>? Fermer;

    public async Task InitialiserAsync(int balleId)
    {
        _balleId = balleId;
        Note = await _receptionService.GetNoteBalleAsync(balleId);
    }

    [RelayCommand]
    private void Annuler() => Fermer?.Invoke(false);

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        Occupe = true;
        try
        {
            // Note may be null or empty; it is passed as-is to the service.
            await _receptionService.DefinirNoteBalleAsync(_balleId, Note);
            // The window closes only after a successful save; on error it stays open with the
            // typed note so the user can retry.
            Fermer?.Invoke(true);
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message, Resources.Lang.Get("Msg_Erreur"),
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            // Reset in finally so the busy state ends whether the save succeeds or fails.
            Occupe = false;
        }
    }
}
