/*
 * Tests that colour names are stored once, case-insensitively, trimmed and without blanks, then
 * returned sorted.
 */
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

public class CouleurConnueTests
{
    [Fact]
    public async Task Les_noms_nouveaux_sont_memorises_une_fois_et_tries()
    {
        var service = new CouleurConnueService(TestDb.Creer());
        await service.MemoriserAsync(["Rouge", " bleu ", ""]);
        await service.MemoriserAsync(["ROUGE", "Bleu", "  ", "Vert"]);
        // The first spelling is kept, so "ROUGE" does not replace "Rouge".
        Assert.Equal(["bleu", "Rouge", "Vert"], await service.GetNomsAsync());
    }
}
