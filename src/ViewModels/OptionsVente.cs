using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Un type de vente sélectionnable : la valeur technique et son libellé (un seul nom fait foi dans l'app).</summary>
public sealed record OptionTypeVente(TypeVente Type, string Libelle);

/// <summary>Un mode de paiement sélectionnable : la valeur technique et son libellé (un seul nom fait foi dans l'app).</summary>
public sealed record OptionModePaiement(ModePaiementVente Mode, string Libelle);
