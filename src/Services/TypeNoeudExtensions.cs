using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Libellés de l'enum TypeNoeud, dans la langue choisie (Lang : français ou arabe).</summary>
public static class TypeNoeudExtensions
{
    /// <summary>
    /// Any unlisted value gives an empty label rather than an exception.
    /// </summary>
    public static string Libelle(this TypeNoeud type) => type switch
    {
        TypeNoeud.Reference => Lang.Get("Type_Reference"),
        TypeNoeud.Balle => Lang.Get("Type_Balle"),
        TypeNoeud.Gamme => Lang.Get("Type_Gamme"),
        TypeNoeud.Couleur => Lang.Get("Type_Couleur"),
        TypeNoeud.Rouleau => Lang.Get("Type_Rouleau"),
        _ => string.Empty
    };

}
