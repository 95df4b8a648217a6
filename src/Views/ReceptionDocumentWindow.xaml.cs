/*
 * Window code-behind whose only action is a handler that closes the window without setting a
 * dialog result.
 */
using System.Windows;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class ReceptionDocumentWindow : FluentWindow
{
    public ReceptionDocumentWindow()
    {
        InitializeComponent();
    }

    private void OnFermer(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
