namespace Obdatix.App.Tests;

public class DemarrageTests
{
    [Fact]
    public async Task La_base_est_creee_a_l_ouverture()
    {
        var fabrique = TestDb.Creer();
        await using var db = await fabrique.CreateDbContextAsync();
        Assert.Equal(0, db.Ventes.Count());
    }
}
