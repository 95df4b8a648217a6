/*
 * Keeps the main window's sidebar width and command palette in step with the MainViewModel set as
 * its DataContext. On each DataContext change it moves its PropertyChanged subscription to the new
 * model and sets the sidebar width at once, without animation. Later changes of SidebarReduite
 * animate the width, and opening the palette moves focus into its filter box. The palette's key
 * and mouse handlers turn input into calls of the view model's commands.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obdatix.App.ViewModels;

namespace Obdatix.App;

/// <summary>
/// Fenêtre principale : application mono-écran (barre latérale réductible + zone de contenu).
/// Câble également la sidebar réductible et la palette de commandes.
/// </summary>
public partial class MainWindow : Wpf.Ui.Controls.FluentWindow
{
    private MainViewModel? _vm;
    private const double LargeurDeployee = 200.0;
    private const double LargeurReduite = 60.0;

    /// <summary>Constructeur de la <see cref="MainWindow"/>.</summary>
    public MainWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Unsubscribes from the previous model so it can no longer animate or focus this window.
        if (_vm != null)
            _vm.PropertyChanged -= OnVmPropertyChanged;
        if (e.NewValue is MainViewModel vm)
        {
            _vm = vm;
            _vm.PropertyChanged += OnVmPropertyChanged;
            // The width is set directly here so the first layout matches the model without a
            // visible slide.
            Sidebar.Width = vm.SidebarReduite ? LargeurReduite : LargeurDeployee;
        }
    }

    private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MainViewModel.SidebarReduite) && _vm != null)
            AnimerSidebar(_vm.SidebarReduite);
        if (e.PropertyName == nameof(MainViewModel.PaletteOuverte)
            && _vm?.PaletteOuverte == true)
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PaletteBox.Focus();
                PaletteBox.SelectAll();
            }), System.Windows.Threading.DispatcherPriority.Input);
    }

    // Clic sur le fond (assombri) : ferme la palette sans exécuter.
    private void OnPaletteFond(object sender, MouseButtonEventArgs e)
    {
        _vm?.FermerPaletteCommand.Execute(null);
    }

    // Saisie dans le filtre : Entrée = exécuter, ↓/↑ = navigation, Échap = fermer.
    private void OnPaletteKey(object sender, KeyEventArgs e)
    {
        if (_vm == null) return;
        switch (e.Key)
        {
            case Key.Escape:
                // Marking each handled key stops it from reaching the text box's own handling,
                // such as moving the caret.
                _vm.FermerPaletteCommand.Execute(null); e.Handled = true; break;
            case Key.Down:
                _vm.PaletteBasCommand.Execute(null); e.Handled = true; break;
            case Key.Up:
                _vm.PaletteHautCommand.Execute(null); e.Handled = true; break;
            case Key.Enter:
                _vm.ValiderPaletteCommand.Execute(null); e.Handled = true; break;
        }
    }

    // Clic sur un élément : l'exécuter.
    private void OnPaletteClic(object sender, MouseButtonEventArgs e)
    {
        if (_vm == null) return;
        if (e.OriginalSource is DependencyObject d)
        {
            // Walks up from the clicked element to its containing ListBoxItem; clicks on empty
            // space or the scrollbar give no item and run nothing.
            var item = ItemsControl.ContainerFromElement(PaletteListe, d);
            if (item is ListBoxItem)
                _vm.ValiderPaletteCommand.Execute(null);
        }
    }

    private void AnimerSidebar(bool reduite)
    {
        var anim = new DoubleAnimation
        {
            To = reduite ? LargeurReduite : LargeurDeployee,
            Duration = TimeSpan.FromMilliseconds(220),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut }
        };
        // A new animation replaces any running one and starts from the current width, so a quick
        // second toggle reverses smoothly, for example from 200 toward 60 over 220 ms.
        Sidebar.BeginAnimation(FrameworkElement.WidthProperty, anim);
    }
}
