/*
 * Checks game rules against a running scene. Each test passes key/value pairs to Play.Start and
 * then inspects scene objects, PlayerPrefs or static data. The tests cover time formatting, gold
 * rows and trophies, carrying over old coin and cosmetic records, and cosmetic lookup and random
 * draws.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void SecondToTimePadsMinutesAndSeconds()
    {
        Assert.Equal("00:00", GameManager.SecondToTime(0));
        Assert.Equal("01:05", GameManager.SecondToTime(65));
        Assert.Equal("10:00", GameManager.SecondToTime(600));
        // Minutes are not folded into hours, so 7259 seconds shows as 120 minutes 59 seconds.
        Assert.Equal("120:59", GameManager.SecondToTime(7259));
    }

    [Fact]
    public void GoldNeedsANonzeroBestNoSlowerThanTheGoldTime()
    {
        // Bear 0: gold 90; 1: 25; 2: 35. A best equal to the gold time earns it, a slower one and
        // a missing one (0) do not; rows and trophies follow the same rule.
        Play play = Play.Start("hub", ("tutorial", 2), ("bestTime0", 90), ("bestTime1", 26), ("bestTime2", 0), ("bestTime3", 1));
        Assert.Equal(2, Play.Find("Trophy Stand 1").transform.childCount);
        Assert.Equal(0, Play.Find("Trophy Stand 2").transform.childCount);
        Play.Find("Hub UI").GetComponent<HubManager>().InitLevelUI(1);
        Transform table = Play.Find("Hub UI/Start Level/BearInfo Table").transform;
        // Children 1 to 4 are compared, so child 0 of the table is not a bear row.
        Assert.Equal(new[] { "gold row", "normal row", "normal row", "gold row" },
            Enumerable.Range(1, 4).Select(i => table.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite.name));
        Assert.Equal("???", table.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void OldCoinRecordsAreCarriedOverOnlyWhenLarger()
    {
        Play.Start("hub", ("tutorial", 2), ("bestCoins", 30), ("bestCoin1", 20), ("bestCoins1", 25), ("bestCoin2", 5), ("bestCoins2", 9), ("cosmetic", 3), ("cosmeticHead", 4));
        // The old bestCoins of 30 beats the stored 25 and replaces it.
        Assert.Equal(30, PlayerPrefs.GetInt("bestCoins1"));
        // The old bestCoin2 of 5 is below 9, so 9 stays.
        Assert.Equal(9, PlayerPrefs.GetInt("bestCoins2"));
        // The old cosmetic value of 3 does not overwrite the larger 4.
        Assert.Equal(4, PlayerPrefs.GetInt("cosmeticHead"));
    }

    [Fact]
    public void CosmeticsAreFoundByUnlockIdAndDrawnByRarity()
    {
        Play.Start("hub", ("tutorial", 2));
        Assert.Equal(34, CosmeticsManager.cosmeticList.Length);
        Assert.Equal("Fez", CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(6)].name);
        // Unlock id 0 matches no cosmetic, which gives -1.
        Assert.Equal(-1, CosmeticsManager.GetFromUnlockId(0));
        // The key type*10+rarity must already be in ascending order, so the list is grouped by
        // type with rarity rising inside each group.
        Assert.True(CosmeticsManager.cosmeticList.Select(c => (int)c.type * 10 + (int)c.rarity).SequenceEqual(CosmeticsManager.cosmeticList.Select(c => (int)c.type * 10 + (int)c.rarity).OrderBy(k => k)));

        var draws = Enumerable.Range(0, 3000).Select(_ => CosmeticsManager.cosmeticList[CosmeticsManager.GetRandomID()].rarity).ToList();
        // With 3000 draws, these bands leave room for sampling noise.
        Assert.InRange(draws.Count(r => r == Cosmetic.Rarity.Epic) / 3000f, 0.02f, 0.08f);
        Assert.InRange(draws.Count(r => r == Cosmetic.Rarity.Rare) / 3000f, 0.19f, 0.31f);
    }
}
