/*
 * Backs the window that creates or edits a textile reference. After ChargerAsync loads an existing
 * record, the form fields are copied from it and saving writes them back onto that same object;
 * otherwise saving builds a new one. Any change to Nom, Matiere, CouleurHex or PhotoSource
 * rebuilds the texture preview, which shows the chosen photo if there is one and a generated
 * swatch otherwise. Saving checks the required fields and code uniqueness, copies any newly chosen
 * photo into the application's photo folder, stores the record, and raises Fermer(true) so the
 * window closes.
 */
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// Création / modification d'une référence textile, avec aperçu de texture et photo
/// réelle optionnelle. Le prix d'achat n'est modifiable que par le patron ;
/// l'assistant n'édite jamais ce prix d'achat.
public partial class ReferenceEditViewModel : ObservableObject
{
    private readonly IReferenceService _referenceService;
    private readonly IAuthService _auth;
    /// <summary>
    /// When set, EnregistrerModificationAsync modifies this object in place.
    /// </summary>
    private Reference? _original; // null = création

    public string[] Matieres => TextureTissu.Matieres;
    public string[] Pastilles => TextureTissu.Pastilles;

    public bool ModeEdition => _original is not null;
    public string TitreFenetre => Lang.Get(ModeEdition ? "Ref_ModifierTitre" : "Ref_Nouvelle");
    public string LibelleEnregistrer => Lang.Get(ModeEdition ? "Commun_Enregistrer" : "Ref_Ajouter");
    public bool EstPatron => _auth.EstPatron;
    /// <summary>
    /// Drives both the preview choice and whether saving copies a photo, and an empty string counts
    /// as no photo.
    /// </summary>
    public bool APhoto => !string.IsNullOrEmpty(PhotoSource);

    /// true si enregistré (la fenêtre se ferme), false si annulé.
    public event Action<bool>? Fermer;

    [ObservableProperty] private string _code = string.Empty;

    [ObservableProperty]
    private string _nom = string.Empty;

    [ObservableProperty] private string? _motif;
    [ObservableProperty] private double? _grammage;
    [ObservableProperty] private decimal? _prixAchat;
    [ObservableProperty] private double _seuilAlerte;

    [ObservableProperty]
    private string _matiere = "velours";

    /// <summary>
    /// Defaults to the first palette swatch, so together with the default material it is what a new
    /// reference shows until the user picks otherwise.
    /// </summary>
    [ObservableProperty]
    private string _couleurHex = TextureTissu.Pastilles[0];

    [ObservableProperty]
    private string? _photoSource;

    [ObservableProperty] private ImageSource? _apercuTexture;
    [ObservableProperty] private string? _messageErreur;
    [ObservableProperty] private bool _occupe;

    public ReferenceEditViewModel(IReferenceService referenceService, IAuthService auth)
    {
        _referenceService = referenceService;
        _auth = auth;
        // Field initializers do not raise the On...Changed hooks, so the first preview is built
        // here from the default material, the default colour and the empty name.
        RegenererApercu();
    }

    /// Charge une référence existante pour la modifier.
    public async Task ChargerAsync(int referenceId)
    {
        // Throws when the id matches nothing, and the loaded object is kept to be modified in
        // place on save.
        _original = await _referenceService.GetReferenceAsync(referenceId)
            ?? throw new InvalidOperationException("Référence introuvable.");
        Code = _original.Code;
        Nom = _original.Nom;
        Motif = _original.Motif;
        Grammage = _original.GrammageGm2;
        PrixAchat = _original.PrixAchatMetreIndicatif;
        SeuilAlerte = _original.SeuilAlerteMetres;
        // Blank stored values leave the defaults in place, so the preview always has a material
        // and a colour to draw.
        if (!string.IsNullOrWhiteSpace(_original.Matiere)) Matiere = _original.Matiere!;
        if (!string.IsNullOrWhiteSpace(_original.CouleurHex)) CouleurHex = _original.CouleurHex!;
        // Setting this runs OnPhotoSourceChanged, which refreshes APhoto and the preview. It also
        // makes PhotoSource equal to the stored path, which is how saving later detects an
        // unchanged photo.
        PhotoSource = _original.PhotoPath;
        // ModeEdition, TitreFenetre and LibelleEnregistrer derive from _original, which raises no
        // notifications, so the view is told explicitly.
        OnPropertyChanged(nameof(ModeEdition));
        OnPropertyChanged(nameof(TitreFenetre));
        OnPropertyChanged(nameof(LibelleEnregistrer));
    }

    partial void OnNomChanged(string value) => RegenererApercu();

    partial void OnMatiereChanged(string value) => RegenererApercu();

    partial void OnCouleurHexChanged(string value) => RegenererApercu();

    partial void OnPhotoSourceChanged(string? value)
    {
        // APhoto is computed from PhotoSource, so its binding needs a manual notification before
        // the preview is rebuilt.
        OnPropertyChanged(nameof(APhoto));
        RegenererApercu();
    }

    private void RegenererApercu()
    {
        // Photo mode passes the path prefixed with "photo:". Otherwise the swatch is labelled with
        // Nom, or with Code when Nom is blank; for example, an empty Nom and Code "V12" give the
        // label "V12".
        ApercuTexture = APhoto
            ? TextureTissu.Pour("photo:" + PhotoSource)
            : TextureTissu.Apercu(Matiere, CouleurHex, string.IsNullOrWhiteSpace(Nom) ? Code : Nom);
    }

    [RelayCommand]
    private void ChoisirMatiere(string matiere) => Matiere = matiere;

    [RelayCommand]
    private void ChoisirCouleur(string hex) => CouleurHex = hex;

    [RelayCommand]
    private void ChoisirPhoto()
    {
        var dlg = new OpenFileDialog
        {
            Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.webp",
            Title = Lang.Get("Ref_PhotoReelle"),
        };
        if (dlg.ShowDialog() == true) DeposerPhoto(dlg.FileName);
    }

    [RelayCommand]
    private void RetirerPhoto() => PhotoSource = null;

    /// Dépose une photo (depuis le sélecteur ou le glisser-déposer de la fenêtre).
    public void DeposerPhoto(string chemin)
    {
        // A path that does not point to an existing file is ignored, and the current photo stays
        // unchanged.
        if (File.Exists(chemin)) PhotoSource = chemin;
    }

    [RelayCommand]
    private void Annuler() => Fermer?.Invoke(false);

    [RelayCommand]
    private async Task EnregistrerAsync()
    {
        MessageErreur = null;
        // A code or name that is only whitespace counts as missing.
        if (string.IsNullOrWhiteSpace(Code) || string.IsNullOrWhiteSpace(Nom))
        {
            MessageErreur = Lang.Get("Msg_CodeNomObl");
            return;
        }
        // The trimmed code is checked, and in creation mode the id passed is null.
        if (await _referenceService.CodeExisteAsync(Code.Trim(), _original?.Id))
        {
            MessageErreur = string.Format(Lang.Get("Msg_CodeExisteDeja"), Code.Trim());
            return;
        }

        Occupe = true;
        try
        {
            if (ModeEdition)
                await EnregistrerModificationAsync();
            else
                await EnregistrerCreationAsync();
            Fermer?.Invoke(true);
        }
        catch (Exception ex)
        {
            // Any failure while copying the photo or storing the record is shown in a dialog and
            // Fermer is not raised, so the window stays open.
            MessageBox.Show(ex.Message, Lang.Get("Msg_Erreur"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            Occupe = false;
        }
    }

    private async Task EnregistrerCreationAsync()
    {
        var reference = new Reference
        {
            Code = Code.Trim(),
            Nom = Nom.Trim(),
            Motif = string.IsNullOrWhiteSpace(Motif) ? null : Motif.Trim(),
            GrammageGm2 = Grammage,
            PrixAchatMetreIndicatif = PrixAchat,
            SeuilAlerteMetres = SeuilAlerte,
            Matiere = Matiere,
            CouleurHex = CouleurHex,
        };
        // The photo is copied before the record is added, so PhotoPath points to the application's
        // copy and not to the user's file.
        if (APhoto) reference.PhotoPath = CopierPhoto(PhotoSource!);
        await _referenceService.AjouterReferenceAsync(reference);
    }

    private async Task EnregistrerModificationAsync()
    {
        var r = _original!;
        var anciennePhoto = r.PhotoPath;
        r.Code = Code.Trim();
        r.Nom = Nom.Trim();
        r.Motif = string.IsNullOrWhiteSpace(Motif) ? null : Motif.Trim();
        r.GrammageGm2 = Grammage;
        // Le prix d'achat n'est changé que par le patron.
        if (EstPatron) r.PrixAchatMetreIndicatif = PrixAchat;
        r.SeuilAlerteMetres = SeuilAlerte;
        r.Matiere = Matiere;
        r.CouleurHex = CouleurHex;
        // The two are equal when the photo was neither replaced nor removed after loading.
        // RetirerPhoto makes PhotoSource null, and a new choice makes it an outside path, so
        // either one differs from the stored path.
        if (PhotoSource != anciennePhoto)
        {
            r.PhotoPath = APhoto ? CopierPhoto(PhotoSource!) : null;
        }
        await _referenceService.MettreAJourReferenceAsync(r);
        // The old file is deleted only once the database no longer points to it.
        if (PhotoSource != anciennePhoto && !string.IsNullOrEmpty(anciennePhoto))
        {
            // A failed delete is swallowed, so a missing file cannot turn a save that already
            // succeeded into an error.
            try { File.Delete(anciennePhoto); } catch { /* photo déjà absente */ }
        }
    }

    /// Copie la photo dans le dossier des photos de l'application.
    internal static string CopierPhoto(string source)
    {
        // The name is "ref-" followed by a 32-hex-digit GUID and the source's extension; for
        // example, a source tissu.JPG becomes ref-<32 hex digits>.JPG.
        var dest = Path.Combine(ObdatixPaths.PhotosDirectory, $"ref-{Guid.NewGuid():N}{Path.GetExtension(source)}");
        // With overwrite false, a name clash throws instead of replacing a file, and the exception
        // reaches the catch in EnregistrerAsync.
        File.Copy(source, dest, overwrite: false);
        return dest;
    }
}
