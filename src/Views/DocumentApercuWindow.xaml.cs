using Obdatix.App.ViewModels;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre d'aperçu d'un document ; se ferme à la demande du modèle de vue.
/// </summary>
public partial class DocumentApercuWindow : Wpf.Ui.Controls.FluentWindow
{
    public DocumentApercuWindow()
    {
        InitializeComponent();
        DataContextChanged += (_, e) =>
        {
            if (e.OldValue is DocumentApercuViewModel ancien) ancien.Fermer -= Close;
            if (e.NewValue is DocumentApercuViewModel nouveau) nouveau.Fermer += Close;
        };
    }
}
