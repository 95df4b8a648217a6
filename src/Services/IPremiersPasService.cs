namespace Obdatix.App.Services;

/// <summary>
/// Assistant de premiers pas : tâches de mise en route dérivées de l'état de la base.
/// </summary>
public interface IPremiersPasService
{
    /// <summary>Recalcule l'état des étapes depuis la base.</summary>
    Task<EtatPremiersPas> EvaluerAsync();

    /// <summary>Le caissier a ouvert l'écran Caisse.</summary>
    void MarquerCaisseConsultee();

    /// <summary>
    /// Hides the assistant; EstMasquee then reads true.
    /// </summary>
    void Masquer();

    /// <summary>Vrai une fois masqué.</summary>
    bool EstMasquee { get; }
}
