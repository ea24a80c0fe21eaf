// Jobs 8-10: achievements on the menu, the shop, the level rewards on the map.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shares MetaWorld's fresh save and gathered menu parts.
/// </summary>
public class MetaShopTests : MetaWorld
{
    /// <summary>
    /// Text of the named child of a card.
    /// </summary>
    static string Label(Component card, string child) { return card.transform.Find(child).GetComponent<Text>().text; }

    [Fact]
    public void MenuListsAchievementsAndAClaimPaysAndOpensTheNextTier()
    {
        // Keys read "ap" type "-" tier, as the claim below shows by setting "ap0-0" to -1 and
        // creating "ap0-1".
        PlayerPrefs.SetInt("ap0-0", 1);
        PlayerPrefs.SetInt("ap1-0", 2);
        PlayerPrefs.SetInt("ap3-0", 1);
        StartGame();
        // One more frame after the boot before the cards are read.
        FrameLoop.Step();

        var cards = acm.content.GetComponentsInChildren<Achievement>();
        Assert.Equal(10, cards.Length);
        Assert.Equal("2/28", acm.achGeneralProgressText.text); // done tiers count before they are claimed
        var stars = cards.Single(c => c.type == 1);
        Assert.Equal("Earn 5 stars", Label(stars, "DescText"));
        Assert.Equal("2/5", Label(stars, "BarText"));
        // Type 1 at 2 of 5 is not done, so its Claim stays hidden.
        Assert.False(stars.transform.Find("Claim").gameObject.activeSelf);
        var levels = cards.Single(c => c.type == 0);
        var claim = levels.transform.Find("Claim").GetComponent<Button>();
        Assert.True(claim.gameObject.activeSelf);

        claim.OnPointerClick(Pointer(claim.transform.position));
        Assert.False(claim.interactable);
        // The claim pays out; dust then reads 350.
        Assert.Equal(350, PlayerPrefs.GetInt("dust"));
        Assert.Equal(-1, PlayerPrefs.GetInt("ap0-0"));
        Assert.True(PlayerPrefs.HasKey("ap0-1"));
        // Two rewards fly, one heading 50 units right of the card.
        Assert.Equal(2, Object.FindObjectsOfType<Reward>().Length);
        Assert.Contains(Object.FindObjectsOfType<Reward>(), r => r.checkPointPos == levels.transform.position + Vector3.right * 50);
        RunUntil(() => Object.FindObjectsOfType<Reward>().Length == 0, 120, "the rewards to land");
        // Once the rewards land, the claimed card has shrunk to zero scale.
        Assert.Equal(Vector3.zero, levels.transform.localScale);

        var scientist = cards.Single(c => c.type == 3); // the right column mirrors the reward spot
        Click(scientist.transform.Find("Claim").GetComponent<Button>());
        Assert.Contains(Object.FindObjectsOfType<Reward>(), r => r.checkPointPos == scientist.transform.position + Vector3.left * 50);
    }

    [Fact]
    public void ClaimedTiersAreNeverListedAgain()
    {
        // Tiers 0 and 1 of type 0 and the only tier of type 7 are claimed (-1); tier 2 of type 0
        // stands at 3.
        PlayerPrefs.SetInt("ap0-0", -1);
        PlayerPrefs.SetInt("ap0-1", -1);
        PlayerPrefs.SetInt("ap0-2", 3);
        PlayerPrefs.SetInt("ap7-0", -1); // "Ace" has one tier only
        StartGame();

        var cards = acm.content.GetComponentsInChildren<Achievement>();
        // Type 7 is gone and type 0 shows its next tier, leaving 9 cards.
        Assert.Equal(9, cards.Length);
        Assert.DoesNotContain(cards, c => c.type == 7);
        var levels = cards.Single(c => c.type == 0);
        Assert.Equal("Clear 25 level(s)", Label(levels, "DescText"));
        Assert.Equal("3/25", Label(levels, "BarText"));
        Assert.Equal("3/28", acm.achGeneralProgressText.text);

        // The cards fill the grid in turn, two to a row, and the lone card of the last row is in the list's height.
        RectTransform Rt(Component c) { return c.GetComponent<RectTransform>(); }
        // Column x is −200 or 220, and each row is 440 lower: card 3 sits at x 220, one row under
        // card 0.
        for (int k = 0; k < cards.Length; k++)
            Assert.Equal(new Vector2(k % 2 * 420 - 200, Rt(cards[0]).anchoredPosition.y - k / 2 * 440), Rt(cards[k]).anchoredPosition);
        // Card 8 is alone in the fifth row, 1760 below card 0, and its bottom 420 lower still has
        // to fit within half the content height.
        Assert.True(Rt(cards[8]).anchoredPosition.y - 420 >= -Rt(acm.content).sizeDelta.y / 2);
    }

    [Fact]
    public void ShopSellsABoosterForDustAndTheStoreSellsDust()
    {
        PlayerPrefs.SetInt("neu", 1);
        PlayerPrefs.SetInt("deu", 1);
        // "neu" and "deu" are set and dust is 1500.
        PlayerPrefs.SetInt("dust", 1500);
        StartGame();

        Assert.Equal("1500", store.dustText[1].text);
        Assert.Equal(Color.yellow, shop.normi.Find("Price").GetComponent<Text>().color);
        Assert.Equal(Color.red, shop.dubbel.Find("Price").GetComponent<Text>().color);
        // Gravity opens no confirmation; Super does, at 1000.
        Press("MetaCanvas/Main/IAP/Boosters/Gravity");
        Assert.False(shop.confirmation.activeSelf);
        Press("MetaCanvas/Main/IAP/Boosters/Super");
        Assert.True(shop.confirmation.activeSelf);
        Assert.Equal("1000", shop.costText.text);
        Press("MetaCanvas/Main/IAP/Boosters/Confirmation/Yes");
        // 1500 − 1000 leaves 500 dust, and "ebt" becomes 1.
        Assert.Equal(500, PlayerPrefs.GetInt("dust"));
        Assert.Equal(1, PlayerPrefs.GetInt("ebt"));
        Assert.False(shop.gameObject.activeSelf);
        Assert.Single(Object.FindObjectsOfType<Reward>());

        // With paid set the purchase completes: 500 + 1000 brings dust back to 1500.
        Stores.Store.paid = true;
        Press("MetaCanvas/Main/IAP/Store/Dust1000");
        FrameLoop.Step();
        Assert.Equal(new[] { "dust1000" }, Stores.Store.requestedPurchases);
        Assert.Equal(1500, PlayerPrefs.GetInt("dust"));
        Assert.Equal("1500", store.dustText[0].text);
    }

    [Fact]
    public void OnlyUnlockedBoostersAreSoldAndAnOwnedOneHidesTheShop()
    {
        // With only "deu" set, normi is hidden and dubbel shown.
        PlayerPrefs.SetInt("deu", 1);
        StartGame();
        Assert.True(shop.gameObject.activeSelf);
        Assert.False(shop.normi.gameObject.activeSelf);
        Assert.True(shop.dubbel.gameObject.activeSelf);

        // Owning an extra booster ("ebt" 2) hides the shop once the menu reloads.
        PlayerPrefs.SetInt("ebt", 2);
        LoadMeta();
        Assert.False(shop.gameObject.activeSelf);
    }

    [Fact]
    public void AnUnpaidPurchaseAddsNoDust()
    {
        // paid is not set in this test, so the request is recorded but no dust is added.
        PlayerPrefs.SetInt("dust", 100);
        StartGame();
        Press("MetaCanvas/Main/IAP/Store/Dust500");
        FrameLoop.Step();
        Assert.Equal(new[] { "dust500" }, Stores.Store.requestedPurchases);
        Assert.Equal(100, PlayerPrefs.GetInt("dust"));
        Assert.Equal("100", store.dustText[0].text);
    }

    LevelRewardVisual Marker(int level)
    {
        // Null when no marker has that index.
        return rewards.rewardParent.GetComponentsInChildren<LevelRewardVisual>().SingleOrDefault(v => v.index == level);
    }

    [Fact]
    public void TappingARewardLevelCollectsItsJuice()
    {
        PlayerPrefs.SetString("username", "spectator");
        for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("sgl" + i, 1); // levels 1-5 open
        StartGame();
        ToLevels();
        // Six reward markers are placed on the map.
        Assert.Equal(6, rewards.rewardParent.childCount);
        Assert.Same(rewards.transparentLid, levels.GetChild(5).GetChild(4).GetComponent<SpriteRenderer>().sprite);
        var marker = Marker(5);
        // Juice 1 cannot be dragged before it is collected.
        Assert.False(factory.gooPrices[1].transform.parent.GetComponent<JuiceDrag>().enabled);

        // The Vector3 overload turns the pin's world position into a screen tap.
        Tap(levels.GetChild(5).position);
        Assert.True(shop.claimable.activeSelf);
        Assert.Equal("New juice!", shop.claimTitle.text);
        Press("MetaCanvas/Main/LevelChooser/Claim/Collect");
        Assert.False(shop.claimable.activeSelf);
        // Collecting sets "lrc0" and "ctu1", which enables dragging juice 1 but not juice 2.
        Assert.Equal(1, PlayerPrefs.GetInt("lrc0"));
        Assert.Equal(1, PlayerPrefs.GetInt("ctu1"));
        Assert.True(factory.gooPrices[1].transform.parent.GetComponent<JuiceDrag>().enabled);
        Assert.False(factory.gooPrices[2].transform.parent.GetComponent<JuiceDrag>().enabled);
        Assert.Single(Object.FindObjectsOfType<Reward>());
        // The marker compares as null once it is destroyed.
        RunUntil(() => marker == null, 120, "the marker to close");
    }

    [Fact]
    public void ACollectedRewardIsNotPlacedAgain()
    {
        PlayerPrefs.SetString("username", "spectator");
        PlayerPrefs.SetInt("sgl0", 1);
        PlayerPrefs.SetInt("sgl1", 1); // level 3 open
        StartGame();
        ToLevels();
        // Level 3's pin carries the super booster reward; collecting it sets "neu" and shows normi
        // in the shop.
        Tap(levels.GetChild(3).position);
        Assert.Equal("Super booster", shop.claimTitle.text);
        Press("MetaCanvas/Main/LevelChooser/Claim/Collect");
        Assert.Equal(1, PlayerPrefs.GetInt("neu"));
        Assert.True(shop.normi.gameObject.activeSelf);

        LoadMeta();
        ToLevels();
        // After the reload the collected reward has no marker, is not tracked and shows the usual
        // lid.
        Assert.Equal(5, rewards.rewardParent.childCount);
        Assert.Null(Marker(3));
        Assert.DoesNotContain(3, tracker.rewards);
        Assert.NotSame(rewards.transparentLid, levels.GetChild(3).GetChild(4).GetComponent<SpriteRenderer>().sprite);
        Tap(levels.GetChild(3).position);
        Assert.False(shop.claimable.activeSelf);
        // The tap now loads level 3, saved as "ltbl" 2, instead of opening the claim.
        Assert.Equal(2, PlayerPrefs.GetInt("ltbl")); // the level loads instead
    }
}
