/*
 * Checks that ParametresService hands back an unsaved settings object, with Id 0, before anything
 * is stored, and that after two saves of the same object a fresh read returns the last name and
 * the VAT rate.
 */
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

public class ParametresTests
{
    [Fact]
    public async Task Les_parametres_de_la_societe_sont_gardes()
    {
        var service = new ParametresService(TestDb.Creer());
        var p = await service.GetAsync();
        Assert.Equal(0, p.Id);
        p.Nom = "Tissus El Baraka";
        p.TauxTvaParDefaut = 19m;
        await service.EnregistrerAsync(p);
        p.Nom = "Tissus Baraka";
        await service.EnregistrerAsync(p);

        var relu = await service.GetAsync();
        Assert.Equal(("Tissus Baraka", 19m), (relu.Nom, relu.TauxTvaParDefaut));
    }
}
