// Stand-in for the WPF-UI library (not served by the package registry): the XAML namespace,
// FluentWindow and PasswordBox, with only what the app uses.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]

namespace Wpf.Ui.Controls;

/// <summary>Fenêtre de base de l'application : une Window ordinaire.</summary>
public class FluentWindow : Window
{
}

/// <summary>Champ de mot de passe exposant Password comme le contrôle d'origine.</summary>
public class PasswordBox : System.Windows.Controls.ContentControl
{
    private readonly System.Windows.Controls.PasswordBox _interne = new();

    public PasswordBox()
    {
        Content = _interne;
    }

    public string Password
    {
        get => _interne.Password;
        set => _interne.Password = value;
    }
}
