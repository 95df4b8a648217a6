/*
 * Dialog code-behind that closes on ReceptionBalleViewModel's Fermer event and adds keyboard entry
 * to the GrilleRouleaux grid. Enter, or Ctrl+D, commits the pending edit and asks the view model
 * to insert a line after the current one. Editing then moves to the code column of the returned
 * line through two deferred dispatcher steps.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Obdatix.App.ViewModels;
using Obdatix.App.ViewModels.Reception;
using Wpf.Ui.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;

namespace Obdatix.App.Views;

public partial class ReceptionBalleWindow : FluentWindow
{
    /// <summary>
    /// Zero-based index into GrilleRouleaux.Columns, so it must match the column order declared in
    /// XAML.
    /// </summary>
    private const int ColonneCode = 2;

    public ReceptionBalleWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ReceptionBalleViewModel ancien)
        {
            ancien.Fermer -= OnFermer;
        }

        if (e.NewValue is ReceptionBalleViewModel nouveau)
        {
            nouveau.Fermer += OnFermer;
        }
    }

    private void OnFermer(bool enregistre)
    {
        DialogResult = enregistre;
        Close();
    }

    // Validation clavier : Entrée ouvre une nouvelle ligne à la suite, puis le curseur
    // se positionne directement sur la case du N° de code. CTRL+D insère à partir de la ligne courante.
    private void GrilleRouleaux_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is not ReceptionBalleViewModel vm)
        {
            return;
        }

        // Uses a bitmask test, so this is true whenever Control is held, even if other modifiers
        // are also down.
        bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

        if (e.Key == Key.Enter)
        {
            // OriginalSource can be an element deep inside a cell, so the ancestor search finds
            // any ComboBox that encloses it.
            if (e.OriginalSource is DependencyObject source)
            {
                ComboBox? combo = FindAncestor<ComboBox>(source);
                if (combo is not null && combo.IsDropDownOpen)
                {
                    return; // liste déroulante ouverte : Entrée valide le choix
                }
            }
        }

        // Ctrl+Enter skips this branch and is left unhandled, so the grid's default key handling
        // still sees it.
        if (e.Key == Key.Enter && !ctrl)
        {
            // This may be null when no row is current, and it is passed to InsererApres as is,
            // unlike the Ctrl+D path, which requires a current line.
            LigneGrilleVM? ligneCourante = GrilleRouleaux.CurrentItem as LigneGrilleVM;
            CommitGrille();
            // The second argument is false here and true for Ctrl+D; otherwise the two paths run
            // the same steps.
            LigneGrilleVM nouvelle = vm.InsererApres(ligneCourante, false);
            // Marking the key handled stops the DataGrid's own Enter handling, which would
            // otherwise move the current cell down one row.
            e.Handled = true;
            FocusCellCode(nouvelle);
            return;
        }

        if (e.Key == Key.D && ctrl)
        {
            // With no current line, Ctrl+D does nothing and the key is not marked handled.
            if (GrilleRouleaux.CurrentItem is not LigneGrilleVM ligneCourante)
            {
                return;
            }
            CommitGrille();
            LigneGrilleVM nouvelle = vm.InsererApres(ligneCourante, true);
            e.Handled = true;
            FocusCellCode(nouvelle);
        }
    }

    /// <summary>
    /// The cell is committed before the row, so the edited value reaches the item and the grid has
    /// left edit mode before InsererApres changes the items.
    /// </summary>
    private void CommitGrille()
    {
        GrilleRouleaux.CommitEdit(DataGridEditingUnit.Cell, exitEditingMode: true);
        GrilleRouleaux.CommitEdit(DataGridEditingUnit.Row, exitEditingMode: true);
    }

    private void FocusCellCode(LigneGrilleVM ligne)
    {
        // Background priority delays this until work already queued after the insertion has run,
        // so ScrollIntoView and CurrentCell act on the new line's row.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            GrilleRouleaux.ScrollIntoView(ligne);
            DataGridColumn colonne = GrilleRouleaux.Columns[ColonneCode];
            GrilleRouleaux.CurrentCell = new DataGridCellInfo(ligne, colonne);
            GrilleRouleaux.BeginEdit();

            // This second deferral lets BeginEdit switch the cell to its editing content before
            // the TextBox is looked up. If that content is not a TextBox, focus is left as it is.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (colonne.GetCellContent(ligne) is TextBox tb)
                {
                    tb.Focus();
                    tb.SelectAll();
                    tb.BringIntoView();
                }
            }), DispatcherPriority.Input);
        }), DispatcherPriority.Background);
    }

    /// <summary>
    /// Climbs the visual tree, returning element itself if it is already a T, or null once the root
    /// is passed without a match.
    /// </summary>
    private static T? FindAncestor<T>(DependencyObject? element) where T : DependencyObject
    {
        while (element is not null and not T) element = VisualTreeHelper.GetParent(element);
        return element as T;
    }
}
