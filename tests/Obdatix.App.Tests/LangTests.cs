/*
 * Scans every .cs file under the app's src folder for literal keys passed to Lang.Get. It then
 * checks that each key has a text in both French and Arabic, and that the legal texts contain no
 * "[Obdatix" fragment. The test flips the global LangManager.EstArabe flag, so it belongs to a
 * collection that runs alone. A finally block puts the flag back to French.
 */
using System.Text.RegularExpressions;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.Tests;

/// <summary>
/// xUnit reads only the attribute here, so the class body is empty; turning parallelization off
/// keeps other tests from seeing the shared language flag mid-change.
/// </summary>
[CollectionDefinition("Langue", DisableParallelization = true)]
public class CollectionLangue;

/// <summary>Change la langue courante : tourne seul, sans les autres tests.</summary>
[Collection("Langue")]
public class LangTests
{
    [Fact]
    public void Chaque_cle_du_code_a_un_texte_en_francais_et_en_arabe()
    {
        // Climbs from the test output folder until a directory holds src/Obdatix.App.csproj; if
        // none exists, Parent reaches null and the loop throws.
        var src = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(src.FullName, "src", "Obdatix.App.csproj"))) src = src.Parent!;
        // The first pattern takes the argument text of each Lang.Get call without nested
        // parentheses. The second keeps quoted strings with no brace that are not followed by +,
        // so interpolated and concatenated pieces are skipped, while both branches of a ternary
        // are collected.
        var cles = Directory.GetFiles(Path.Combine(src.FullName, "src"), "*.cs", SearchOption.AllDirectories)
            .Where(f => !f.Contains($"{Path.DirectorySeparatorChar}bin{Path.DirectorySeparatorChar}")
                        && !f.Contains($"{Path.DirectorySeparatorChar}obj{Path.DirectorySeparatorChar}"))
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Lang\.Get\(([^()]*)\)"))
            .SelectMany(m => Regex.Matches(m.Groups[1].Value, "\"([^\"{]+)\"(?!\\s*\\+)").Select(c => c.Groups[1].Value))
            .Distinct().ToList();
        // A floor on the count makes the test fail if the scan finds far fewer keys than exist,
        // rather than passing on an empty list.
        Assert.True(cles.Count >= 68);
        try
        {
            foreach (var langue in new[] { "fr", "ar" })
            {
                LangManager.EstArabe = langue == "ar";
                // Lang.Get returning the key itself means no text was found; each miss is reported
                // as language:key so a failure names both.
                Assert.Empty(cles.Where(c => Lang.Get(c) == c).Select(c => $"{langue}:{c}"));
                Assert.DoesNotContain("[Obdatix", TextesLegaux.Cgu() + TextesLegaux.Confidentialite());
            }
        }
        finally { LangManager.EstArabe = false; }
    }
}
