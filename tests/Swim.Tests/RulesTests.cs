/*
 * Each test builds what it needs, either a fresh GameData on a "GameCore" object or static
 * helpers, and checks the results against fixed inputs. Refused spends leave the balance
 * untouched. A base64 profile from one GameData restores its coins into another after an engine
 * reset. A pool gives out its copies once and reuses ones that were deactivated. Remote config
 * values of the wrong type give back the caller's default. Console arguments are parsed from their
 * first word. The only shared state is the save folder inherited from GameDataTest.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Rules the start and audio jobs rest on: currencies, the profile as base64, pools, remote config, console arguments.
public class RulesTests : GameDataTest
{
    [Fact]
    public void SpendingMoreThanThePlayerHasIsRefused()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.addCoins(10, "test", false);
        // Spending 11 of 10 coins throws and leaves the balance at 10; spending exactly the
        // balance is allowed and leaves 0.
        Assert.Throws<InvalidOperationException>(() => data.spendCoins(11));
        Assert.Equal(10, data.getCoins());
        data.spendCoins(10);
        Assert.Equal(0, data.getCoins());
        Assert.Throws<InvalidOperationException>(() => data.spendGems(1));
        // A negative amount has its own exception type, separate from the one for an overdraft.
        Assert.Throws<ArgumentOutOfRangeException>(() => data.addGems(-5, "test", false));
    }

    [Fact]
    public void ProfileTravelsAsBase64AndBadProfilesAreRefused()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.addCoins(42, "test", false);
        string profile = data.getPlayerDataAsBase64();

        // After the reset the second GameData starts at 0 coins, so only the profile string
        // carries the 42 across.
        EngineHost.Reset();
        GameData other = new GameObject("GameCore").AddComponent<GameData>();
        Assert.Throws<FormatException>(() => other.setPlayerDataFromBase64("not a profile!"));
        // A single space encoded is valid base64 but not a profile, so this fails with
        // ArgumentException rather than FormatException; neither failure changes the coins.
        Assert.Throws<ArgumentException>(() => other.setPlayerDataFromBase64(Convert.ToBase64String(Encoding.UTF8.GetBytes(" "))));
        Assert.Equal(0, other.getCoins());
        other.setPlayerDataFromBase64(profile);
        Assert.Equal(42, other.getCoins());
        // Spaces are stripped so that the JSON's formatting does not matter.
        Assert.Contains("\"coins\":42", File.ReadAllText(Path.Combine(SaveFolder, "playerdata.json")).Replace(" ", ""));
    }

    [Fact]
    public void PoolHandsOutEachCopyOnceAndNothingWhenAllAreInUse()
    {
        ListConfig<PoolSpecs, PoolIds>.createPools(new[] { PoolIds.POOLED_SPIDER_XPLO });
        GameObject[] copies = new GameObject[4];
        // Four requests give four distinct objects, and a fifth gives null, so this pool holds
        // four copies.
        for (int i = 0; i < copies.Length; i++) copies[i] = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_SPIDER_XPLO);
        Assert.Equal(4, new System.Collections.Generic.HashSet<GameObject>(copies).Count);
        Assert.Null(ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_SPIDER_XPLO));
        // A deactivated copy is free again, and the next request returns that same object.
        copies[2].SetActive(false);
        Assert.Same(copies[2], ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_SPIDER_XPLO));
        // An id whose pool was never created gives null rather than an exception.
        Assert.Null(ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_GROUND_EXPLOSION));
    }

    [Fact]
    public void RemoteConfigFallsBackToTheCallersDefault()
    {
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllText(Path.Combine(SaveFolder, "SwrveResources.json"), "{\"Offer\": {\"Hours\": 12, \"Count\": \"many\", \"Names\": \"A, B\"}}");
        EngineHost.ResourcesPath = SaveFolder;
        Assert.Equal(12, SWRVE.GetResourceAttribute("Offer", "Hours", 1));
        // "many" does not parse as an int, so the default 3 comes back.
        Assert.Equal(3, SWRVE.GetResourceAttribute("Offer", "Count", 3));
        Assert.Equal(4, SWRVE.GetResourceAttribute("Offer", "Missing", 4));
        Assert.Equal("x", SWRVE.GetResourceAttribute("Nope", "Hours", "x"));
        // "A, B" is split on the comma with the spaces trimmed; asking for ints from the same text
        // gives the default { 9 }.
        Assert.Equal(new[] { "A", "B" }, SWRVE.GetResourceAttributeArray("Offer", "Names", new string[0]));
        Assert.Equal(new[] { 9 }, SWRVE.GetResourceAttributeArray("Offer", "Names", new[] { 9 }));
    }

    [Fact]
    public void ConsoleArgumentsReadTheFirstWordAsANumberOrASwitch()
    {
        // The leading space is skipped and only the first word counts; -1 means no number,
        // including for null.
        Assert.Equal(12, ConsoleManager.getIntFromArgs(" 12 more"));
        Assert.Equal(-1, ConsoleManager.getIntFromArgs("twelve"));
        Assert.Equal(-1, ConsoleManager.getIntFromArgs(null));
        bool value = false;
        // "ON" sets true regardless of case, an unknown word leaves the value unchanged, and a
        // first word of "0" sets false.
        ConsoleManager.getBoolFromArgs("ON", ref value);
        Assert.True(value);
        ConsoleManager.getBoolFromArgs("maybe", ref value);
        Assert.True(value);
        ConsoleManager.getBoolFromArgs("0 now", ref value);
        Assert.False(value);
    }
}
