/*
 * Tests the startup screens with a fake service built on DispatchProxy, which records every
 * interface call and returns a chosen or default answer. The fake lets the account-creation and
 * onboarding view models run without real services. The account tests check the exact call order
 * when validation passes, and that no call is made when any rule fails. The onboarding tests check
 * how input is trimmed and cleared, the flag saved in the shared settings, and each rejection
 * message.
 */
using System.Reflection;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Tests;

/// <summary>Faux service : note chaque appel et répond la valeur donnée pour la méthode, sinon la valeur par défaut.</summary>
public class Faux<T> : DispatchProxy where T : class
{
    /// <summary>
    /// Each entry is the method name with its arguments joined by commas, for example
    /// "ConnexionAsync(patron1,abcd1)". string.Join uses ToString, so an enum argument appears by
    /// name, as in the expected "Patron".
    /// </summary>
    public List<string> Appels { get; } = new();
    /// <summary>
    /// Keyed by method name only, so overloads share one answer. The stored object is returned
    /// unchanged, so an async method needs a Task of the exact return type here.
    /// </summary>
    public Dictionary<string, object?> Reponses { get; } = new();
    /// <summary>
    /// The object from DispatchProxy.Create both derives from Faux&lt;T&gt; and implements T, so
    /// this double cast succeeds.
    /// </summary>
    public T Objet => (T)(object)this;

    public static Faux<T> Creer() => (Faux<T>)(object)Create<T, Faux<T>>();

    protected override object? Invoke(MethodInfo? m, object?[]? args)
    {
        // Recording comes before the answer lookup, so calls that have a chosen answer are logged
        // too. A null argument array logs as empty parentheses.
        Appels.Add($"{m!.Name}({string.Join(",", args ?? [])})");
        if (Reponses.TryGetValue(m.Name, out var r)) return r;
        var t = m.ReturnType;
        if (t == typeof(Task)) return Task.CompletedTask;
        // For Task<X>, X is only known at run time, so Task.FromResult is built by reflection.
        // Task<bool> gets false and Task<string> gets null.
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var arg = t.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(arg)
                .Invoke(null, [arg.IsValueType ? Activator.CreateInstance(arg) : null]);
        }
        // void is excluded because Activator cannot create it. Reference types and void get null.
        return t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
    }
}

public class DemarrageShellTests
{
    /// <summary>
    /// Presets a valid identifier and accepted conditions, so each test changes only what it
    /// checks. ConnexionAsync answers (true, ""), which is a successful sign-in, and
    /// CreerCompteAsync falls back to a completed Task.
    /// </summary>
    private static (CompteSetupViewModel, Faux<IAuthService>) Compte()
    {
        var auth = Faux<IAuthService>.Creer();
        auth.Reponses["ConnexionAsync"] = Task.FromResult((true, ""));
        return (new CompteSetupViewModel(auth.Objet) { Identifiant = "patron1", ConditionsAcceptees = true }, auth);
    }

    [Fact]
    public async Task Le_premier_compte_est_cree_patron_avec_le_consentement_puis_connecte()
    {
        var (vm, auth) = Compte();
        // Nullable so the test can tell "never raised" apart from "raised with false".
        bool? termine = null;
        vm.Termine += ok => termine = ok;

        await vm.ValiderAsync("abcd1", "abcd1");

        // Account creation with the Patron role and the legal text version must come before
        // sign-in.
        Assert.Equal([$"CreerCompteAsync(patron1,abcd1,Patron,{TextesLegaux.Version})", "ConnexionAsync(patron1,abcd1)"], auth.Appels);
        Assert.True(termine);
    }

    [Theory]
    [InlineData("patron 1", "abcd", "abcd", true, "Compte_IdentifiantInvalide")]
    [InlineData("patron1", "abc", "abc", true, "Compte_MdpInvalide")]
    [InlineData("patron1", "abc-d", "abc-d", true, "Compte_MdpInvalide")]
    [InlineData("patron1", "abcd", "abce", true, "Msg_MdpPasMatch")]
    [InlineData("patron1", "abcd", "abcd", false, "Compte_ConditionsRequises")]
    public async Task Le_compte_est_refuse_sans_etre_cree(string id, string mdp, string confirmation, bool conditions, string cle)
    {
        var (vm, auth) = Compte();
        vm.Identifiant = id;
        vm.ConditionsAcceptees = conditions;
        vm.Termine += _ => Assert.Fail("fermé");

        await vm.ValiderAsync(mdp, confirmation);

        Assert.Equal(Lang.Get(cle), vm.MessageErreur);
        // No recorded call shows that validation stops before the service is reached.
        Assert.Empty(auth.Appels);
    }

    /// <summary>
    /// Returns the same settings instance the fake service hands out, so the test can read the view
    /// model's writes directly.
    /// </summary>
    private static (OnboardingViewModel, ParametresSociete) Onboarding()
    {
        var p = new ParametresSociete { Nom = "Ancien", NIF = "123" };
        var service = Faux<IParametresService>.Creer();
        service.Reponses["GetAsync"] = Task.FromResult(p);
        return (new OnboardingViewModel(service.Objet), p);
    }

    [Fact]
    public async Task L_onboarding_enregistre_la_societe_et_ne_revient_plus()
    {
        var (vm, p) = Onboarding();
        await vm.ChargerAsync();
        Assert.Equal("123", vm.Nif);
        bool? termine = null;
        vm.Termine += ok => termine = ok;
        (vm.Nom, vm.Telephone, vm.Email, vm.Nif, vm.TauxTva) = (" Tissus Amel ", "0550 12 34 56", "", " ", 19m);

        await vm.EnregistrerCommand.ExecuteAsync(null);

        // The name is trimmed, and an empty email and a blank NIF are stored as null.
        Assert.Equal(("Tissus Amel", "0550 12 34 56", null, null, 19m), (p.Nom, p.Telephone, p.Email, p.NIF, p.TauxTvaParDefaut));
        // UiSettingsStore.Courant is shared static state, and this test leaves OnboardingFait set
        // to true.
        Assert.True(UiSettingsStore.Courant.OnboardingFait);
        Assert.True(termine);
    }

    [Theory]
    [InlineData(" ", "", "", "Onb_NomRequis")]
    [InlineData("Amel", "12", "", "Onb_TelephoneInvalide")]
    [InlineData("Amel", "", "amel@", "Onb_EmailInvalide")]
    public async Task L_onboarding_refuse_une_saisie_invalide(string nom, string tel, string email, string cle)
    {
        var (vm, p) = Onboarding();
        (vm.Nom, vm.Telephone, vm.Email) = (nom, tel, email);

        await vm.EnregistrerCommand.ExecuteAsync(null);

        Assert.Equal(Lang.Get(cle), vm.MessageErreur);
        // The unchanged name shows that nothing was copied to the settings object after the
        // rejection.
        Assert.Equal("Ancien", p.Nom);
    }
}
