/*
 * Drives the menu end to end: most tests boot to the Prestart view with a callback that prepares
 * the player data, tap named objects, advance the engine clock and then check texts, found objects
 * and saved player state. Tests that need the time server, store or leaderboard wrap their body in
 * LocalServer, and those that read its date under another calendar also set a device culture;
 * tests without it run with WWW_SERVER unset and so take the offline paths. Engine.Reset followed
 * by a new boot shows whether a choice was saved rather than only held in memory.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The menu's jobs, played through the Prestart view with taps and the back key.</summary>
public class MenuTests : World
{
    /// <summary>
    /// Each scene has two material items, numbered 2 + 3·scene and 3 + 3·scene: scene 0 fills items
    /// 2 and 3, scene 4 fills items 14 and 15. An amount of 0 empties them.
    /// </summary>
    static void GiveMaterials(PlayerData pd, int scene, int amount)
    {
        pd.setItem(2 + 3 * scene, amount);
        pd.setItem(3 + 3 * scene, amount);
    }

    [Fact]
    public void MainMenuShowsTheSuitAndItsRedDots()
    {
        // Suit index 4 is read from item Suit5, so its level shows as 10; the 10000 coins and
        // scene-4 materials are what the red dot on SelectSuitButton is expected to react to.
        BootToMenu(pd => { pd.CurSuit = 4; pd.setItem((int)GameData.Item.Suit5, 10); pd.addCoin(10000); GiveMaterials(pd, 4, 5); });
        Assert.Equal("帥氣手套", Text("m_suitNameText"));
        Assert.Equal("10", Text("m_levelText"));
        Assert.Equal("道具折扣 6%\n盔甲分數 +10%", Text("SuitDesription"));
        Assert.NotNull(Host.Find("SelectSuitButton/Notify"));
        Assert.Null(Host.Find("AchievementButton/Notify"));
        AchievementSys.Instance.addValue(AchievementSys.Type.Hit, 10);
        // The achievement dot appears only after one frame runs, so the progress just added is
        // picked up on the next update.
        Engine.Step(Host.FrameTime);
        Assert.NotNull(Host.Find("AchievementButton/Notify"));
    }

    [Fact]
    public void HeaderCountsCoinsBestScoreAndRiceBallsWithTheRefillTime()
    {
        // A device whose culture has its own calendar still reads the server's Date header.
        using (new DeviceCulture("th-TH"))
        using (new LocalServer())
        {
            // Adding 1 and then using 3, the last 60 seconds ago, leaves three ball icons
            // (RiceBall3 present, RiceBall4 absent) and a refill countdown already one minute in.
            BootToMenu(pd => { pd.addCoin(340); pd.Score = 1234; pd.addRiceBall(1); pd.useRiceBall(3, DateTime.UtcNow.AddSeconds(-60)); });
            Engine.Run(1f);
            Assert.Equal("340", Text("Head/m_coinText"));
            Assert.Equal("1234", Text("Head/m_bestScoreText"));
            Assert.NotNull(Host.Find("Head/RiceBall3"));
            Assert.Null(Host.Find("Head/RiceBall4"));
            // The pattern accepts 08 or 09 minutes, so the seconds spent booting and the 1-second
            // run cannot fail the check.
            Assert.Matches("^0[89]:[0-9][0-9]$", Text("Head/RiceBallTimer/Time"));
        }
    }

    [Fact]
    public void WithoutTheTimeServerTheRefillTimerHides()
    {
        // With no LocalServer, WWW_SERVER is unset, so the timer object is absent even though a
        // rice ball was just used, while the fourth ball icon still shows.
        BootToMenu(pd => pd.useRiceBall(1, DateTime.UtcNow));
        Assert.Null(Host.Find("Head/RiceBallTimer"));
        Assert.NotNull(Host.Find("Head/RiceBall4"));
    }

    [Fact]
    public void EquipAnOwnedSuit()
    {
        // Only Suit3 is owned, so Toggle3 exists and Toggle2 for the unowned second suit does not;
        // CurSuit counts from 0, so Toggle3 selects 2.
        BootToMenu(pd => pd.setItem((int)GameData.Item.Suit3, 1));
        Tap("SelectSuitButton");
        Assert.Null(Host.Find("Toggle2"));
        Tap("Toggle3");
        Assert.Equal(2, PlayerData.Instance.CurSuit);
        Tap("SelectSuitPage/Close");
        Assert.Equal("熊熊圍兜", Text("m_suitNameText"));
        Engine.Reset();
        // The boot after Reset reloads saved data, so a CurSuit of 2 here shows the choice was
        // stored; -1 marks a boot that did not reach PrestartMainPage.
        Assert.Equal(2, BootToMenu().GetComponent<PrestartMainPage>() != null ? PlayerData.Instance.CurSuit : -1);
    }

    [Fact]
    public void UpgradeTakesTheMaterialsOrIsRefused()
    {
        // 120 coins and one of each scene-0 material pay for exactly one upgrade of suit 0, from
        // level 1 to 2: 100 coins and the one item 2 are taken, leaving 20 coins and 0 of it.
        BootToMenu(pd => { pd.addCoin(120); GiveMaterials(pd, 0, 1); });
        Tap("SelectSuitButton", "UpgradeButton1", "Confirm");
        PlayerData pd2 = PlayerData.Instance;
        Assert.Equal(2, pd2.getSuitLevel(0));
        Assert.Equal(20, pd2.getCoin());
        Assert.Equal(0f, pd2.getItem(2));
        // The page now offers the next level, 3, and still marks the first material as enough.
        Assert.Equal("3", Text("UpgradePage/Level"));
        Assert.NotNull(Host.Find("UpgradePage/Material1/m_enough"));

        // A second Confirm with 20 coins is refused, so level and coins stay unchanged.
        Tap("Confirm");
        Assert.Equal(2, pd2.getSuitLevel(0));
        Assert.Equal(20, pd2.getCoin());
    }

    [Fact]
    public void MaxASuitWithRiceBallsOrGoToTheStore()
    {
        using (new DeviceCulture("th-TH"))
        using (new LocalServer())
        {
            // A fresh boot holds 5 rice balls (the bird-rush test below goes from 5 to 3 for a
            // cost of 2), so adding 30 and paying the 30 shown in the label leaves 5.
            BootToMenu(pd => pd.addRiceBall(30));
            Tap("SelectSuitButton", "UpgradeButton1", "RiceBallButton");
            Assert.Equal("使用 30 個米糰", Text("RiceBallPanel/Label"));
            Tap("RiceBallPanel/Yes");
            Engine.Run(1f);
            Assert.Equal(GameData.SuitLvMax, PlayerData.Instance.getSuitLevel(0));
            Assert.Equal(5, PlayerData.Instance.CurRiceBallNumber);
            // At the level cap both the page's Confirm and the suit's upgrade button are removed.
            Assert.Null(Host.Find("UpgradePage/Confirm"));
            Assert.Null(Host.Find("Suit1/UpgradeButton/UpgradeButton1"));
        }
    }

    [Fact]
    public void TooFewRiceBallsToMaxOpensTheStore()
    {
        // With no rice balls added the 30 needed cannot be paid, so Yes opens the store and the
        // suit grid is gone.
        BootToMenu();
        Tap("SelectSuitButton", "UpgradeButton1", "RiceBallButton");
        Assert.Equal("米糰不足，需要 30 個", Text("RiceBallPanel/Description"));
        Tap("RiceBallPanel/Yes");
        Assert.NotNull(Host.Find("IapPage/Packs/Pack1"));
        Assert.Null(Host.Find("SelectSuitPage/Grid"));
    }

    [Fact]
    public void ViewTheCollectedMaterials()
    {
        // Materials are listed by item number: item 2 as Material2, item 16 as Material16. The
        // back key closes only the top page and returns to the suit page.
        BootToMenu(pd => { pd.setItem(2, 3); pd.setItem(16, 7); });
        Tap("SelectSuitButton", "AllItemButton");
        Assert.Equal("3", Text("AllItemPage/Material2"));
        Assert.Equal("7", Text("AllItemPage/Material16"));
        Host.Back();
        Assert.Null(Host.Find("AllItemPage/Material2"));
        Assert.NotNull(Host.Find("SelectSuitPage/Close"));
    }

    [Fact]
    public void BuyItemsThenStartARound()
    {
        BootToMenu(pd => pd.addCoin(1000));
        Tap("StartButton");
        Engine.Run(1f);
        Assert.Equal("出發", Text("StartButton/m_startButtonText"));
        // Item2 and Item4 together cost 300 of the 1000 coins; flags are read for game items 0 to
        // 3, and before the round only item 1 is set.
        Tap("ItemPage/Item2", "ItemPage/Item4");
        Assert.Equal(1000 - 300, PlayerData.Instance.getCoin());
        Assert.Equal(new[] { 0, 1, 0, 0 }, new[] { 0, 1, 2, 3 }.Select(i => GameData.hasGameItemFlags((GameData.GameItem)i) ? 1 : 0));
        // Starting the round keeps the coins spent and sets the Invincible flag.
        Tap("StartButton");
        Engine.Run(2f);
        Assert.Equal(FlowManager.Flow.Game, FlowManager.Instance.m_curFlow);
        Assert.True(GameData.hasGameItemFlags(GameData.GameItem.Invincible));
        Assert.Equal(700, PlayerData.Instance.getCoin());
    }

    [Fact]
    public void ClosingTheItemPageRefundsAndSuitFourDiscounts()
    {
        // Suit index 4 at level 40 lowers Item4's price to 711, which leaves 289 coins after
        // buying it.
        BootToMenu(pd => { pd.addCoin(1000); pd.CurSuit = 4; pd.setItem((int)GameData.Item.Suit5, 40); });
        Tap("StartButton");
        Engine.Run(1f);
        Assert.Equal("711", Text("ItemPage/Item4/Price"));
        Tap("ItemPage/Item4");
        Assert.Equal(289, PlayerData.Instance.getCoin());
        // With 289 coins left the tap on Item3 buys nothing, and its Gloves flag stays clear.
        Tap("ItemPage/Item3");
        Assert.Equal(289, PlayerData.Instance.getCoin());
        Assert.False(GameData.hasGameItemFlags(GameData.GameItem.Gloves));
        // Back closes the page and refunds the purchase in full: coins return to 1000, the Net
        // flag is cleared and the button shows its original label.
        Host.Back();
        Assert.Equal(1000, PlayerData.Instance.getCoin());
        Assert.False(GameData.hasGameItemFlags(GameData.GameItem.Net));
        Assert.Equal("開始", Text("StartButton/m_startButtonText"));
        Tap("StartButton");
        Engine.Run(1f);
        // Reopening the page and buying Item4 again charges the same 711.
        Tap("ItemPage/Item4");
        Assert.Equal(289, PlayerData.Instance.getCoin());
    }

    [Fact]
    public void PayRiceBallsForABirdRushStage()
    {
        using (new DeviceCulture("th-TH"))
        using (new LocalServer())
        {
            // Stage2 has rate 2.5, costs 2 rice balls and shows 250; confirming leaves 3 of the 5
            // a fresh boot holds and stores scene index 1, counted from 0.
            BootToMenu();
            Tap("BirdRushButton");
            Assert.Equal("倍率 x2.5", Text("Stage2/Rate"));
            Assert.Equal("米糰 2", Text("Stage2/Spend"));
            Assert.Equal("珠寶 250", Text("Stage2/Amount"));
            Tap("Stage2");
            Assert.Equal("倍率 x2.5 的小鷲搶米糰", Text("ConfirmPanel/Line1"));
            Tap("ConfirmPanel/Yes");
            Engine.Run(2f);
            Assert.Equal(3, PlayerData.Instance.CurRiceBallNumber);
            Assert.Equal(1, GameData.m_birdStageSceneIndex);
            Assert.Equal(FlowManager.Flow.BirdRush, FlowManager.Instance.m_curFlow);
        }
    }

    [Fact]
    public void TooFewRiceBallsForBirdRushOpensThePrompt()
    {
        // Using 4 of the 5 leaves one, fewer than Stage2's 2, so the shortage panel opens; No only
        // closes it, while Yes on Stage3 opens the store.
        BootToMenu(pd => pd.useRiceBall(4, DateTime.UtcNow));
        Tap("BirdRushButton", "Stage2");
        Assert.Equal("米糰不足", Text("NoRiceBallPanel/Text1"));
        Tap("NoRiceBallPanel/No");
        Assert.Null(Host.Find("NoRiceBallPanel"));
        Tap("Stage3", "NoRiceBallPanel/Yes");
        Assert.NotNull(Host.Find("IapPage/Packs/Pack1"));
    }

    [Fact]
    public void ClaimAnAchievementAndUnlockTheRocket()
    {
        BootToMenu(pd => pd.addCoin(0));
        AchievementSys achi = AchievementSys.Instance;
        // With no progress yet, applyReward on achievement 0 pays nothing, so the coin count stays
        // 0.
        achi.applyReward(0);
        Assert.Equal(0, PlayerData.Instance.getCoin());
        // 1000 hits make Item1 claimable; claiming it pays 100 coins and raises achievement 0 to
        // level 1.
        achi.addValue(AchievementSys.Type.Hit, 1000);
        Tap("AchievementButton");
        Engine.Run(1f);
        Assert.Equal("完美擊中", Text("Grid/Item2/Name"));
        Assert.NotNull(Host.Find("Grid/Item1/m_getAchiItemText"));
        Assert.Equal("Lv0", Text("Grid/Item2/PreLv"));
        Tap("Grid/Item1");
        Assert.Equal("100", Text("RewardPage/Amount"));
        Assert.Null(Host.Find("m_rocketObtainText"));
        Assert.Equal(100, PlayerData.Instance.getCoin());
        Assert.Equal(1, achi.getLevel(0));
        Tap("RewardPage/Apply");

        foreach (AchievementSys.Type t in new[] { AchievementSys.Type.Strike, AchievementSys.Type.Bird, AchievementSys.Type.Giraffe, AchievementSys.Type.Chest })
            achi.addValue(t, 6000);
        // The inner loop calls applyReward once per level missing, bringing achievements 1 to 4 to
        // LvMax and achievement 0 to one below it, so four are at the maximum until the claim
        // through the page makes five.
        for (int i = 0; i < 5; i++)
            for (int lv = achi.getLevel(i); lv < achi.LvMax - (i == 0 ? 1 : 0); lv++) achi.applyReward(i);
        Assert.Equal(4, achi.getLvMaxCount());
        Tap("Grid/Item1", "RewardPage/Apply");
        Assert.Equal(5, achi.getLvMaxCount());
        // The fifth maxed achievement gives ITEM.HELICOPTER level 1, and its reward page shows
        // m_rocketObtainText in place of the amount and icon board.
        Assert.Equal(1, PlayerData.Instance.getSuitLevel((int)ITEM.HELICOPTER));
        Assert.Equal("獲得火箭！", Text("RewardPage/Icon/6/m_rocketObtainText"));
        Assert.Null(Host.Find("RewardPage/Amount"));
        Assert.Null(Host.Find("RewardPage/IconBoard"));
        Tap("RewardPage/Apply", "AchievementPage/Exit");
        Engine.Run(1f);
        // Toggle7 selects that suit, and the boot after Reset still shows it as the current suit.
        Tap("SelectSuitButton", "Toggle7");
        Assert.Equal((int)ITEM.HELICOPTER, PlayerData.Instance.CurSuit);
        Engine.Reset();
        BootToMenu();
        Assert.Equal("火箭", Text("m_suitNameText"));
    }

    [Fact]
    public void MusicAndSoundSettingsHoldOnTheNextStart()
    {
        BootToMenu();
        Tap("SettingButton");
        Assert.Equal("2.0.11", Text("SettingPage/Version"));
        // Both toggles save 0 to PlayerPrefs and disable the menu's AudioSource at once; after
        // Reset and a new boot, FX and music stay off and the music toggle is unchecked.
        Tap("MusicToggle", "SoundToggle");
        Assert.Equal(0, PlayerPrefs.GetInt("Music", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));
        Assert.False(Host.Find("Prestart(Clone)").GetComponent<AudioSource>().enabled);
        Engine.Reset();
        BootToMenu();
        Assert.False(FXManager.Instance.Enable);
        Assert.False(Host.Find("Prestart(Clone)").GetComponent<AudioSource>().enabled);
        Tap("SettingButton");
        Assert.Equal(" [ ]", "" + (Host.Find("MusicToggle").GetComponent<UIToggle>().value ? " [x]" : " [ ]"));
    }

    [Fact]
    public void SwitchLanguageReloadsTheMenu()
    {
        BootToMenu();
        // Choosing EN saves the language and reloads the menu, so after the 3-second run the suit
        // name and start label are in English.
        Tap("SettingButton", "LanguageButton", "LanguagePage/EN");
        Engine.Run(3f);
        Assert.Equal("EN", PlayerData.Instance.Language);
        Assert.Equal(FlowManager.Flow.Menu, FlowManager.Instance.m_curFlow);
        Assert.Equal("Princess Socks", Text("m_suitNameText"));
        Assert.Equal("Start", Text("StartButton/m_startButtonText"));
    }

    [Fact]
    public void BackKeyOpensQuitClosesPagesAndYesQuits()
    {
        BootToMenu();
        Tap("SettingButton");
        // Back first closes the open settings page; on the bare menu it opens the quit page, the
        // next press closes it and the one after reopens it so Yes can request quit.
        Host.Back();
        Assert.Null(Host.Find("SettingPage/Close"));
        Engine.Run(0.5f);
        Host.Back();
        Assert.Equal("確定要離開遊戲嗎？", Text("QuitPage/m_mainText"));
        Engine.Run(0.5f);
        Host.Back();
        Assert.Null(Host.Find("QuitPage/m_mainText"));
        Engine.Run(0.5f);
        Host.Back();
        Tap("QuitPage/Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void NoNetworkShowsTheErrorMessageUntilConfirmed()
    {
        // With no LocalServer the store cannot reach the network, so Pack1 shows the error; maxing
        // with 30 rice balls gets the same message and the suit stays at level 1.
        BootToMenu(pd => pd.addRiceBall(30));
        Tap("IapButton", "Pack1");
        Assert.Equal("網路連線失敗\n請稍後再試", Text("Message/Text"));
        Tap("Message/Confirm");
        Assert.Null(Host.Find("Message/Text"));
        Tap("IapPage/Close");
        Tap("SelectSuitButton", "UpgradeButton1", "RiceBallButton", "RiceBallPanel/Yes");
        Assert.NotNull(Host.Find("Message/Text"));
        Assert.Equal(1, PlayerData.Instance.getSuitLevel(0));
        Tap("Message/Confirm");

        // A message shown by the confirm of another keeps its own confirm and the back key.
        FXManager fx = FXManager.Instance;
        bool again = false;
        // The first message's confirm opens a second one, which must still answer the back key by
        // running its own callback and setting again.
        fx.showNetErrorMessage(() => fx.showNetErrorMessage(() => again = true));
        Tap("Message/Confirm");
        Assert.NotNull(Host.Find("Message/Text"));
        Host.Back();
        Assert.True(again);
        Assert.Null(Host.Find("Message/Text"));
    }

    [Fact]
    public void WithoutTheShopAndLeaderboardManagersTheMenuStillWorks()
    {
        using (new LocalServer())
        {
            BootToMenu();
            // Removing both managers after boot checks that starting a round, pausing out, buying
            // and opening the ranking raise no exception.
            Object.DestroyImmediate(IAPManager.Instance);
            Object.DestroyImmediate(LeaderboardMgr.Instance);
            Tap("StartButton");
            Engine.Run(1f);
            Tap("StartButton");
            Engine.Run(6f);
            Assert.Equal(FlowManager.Flow.Game, FlowManager.Instance.m_curFlow);
            Tap("PauseButton", "Pause/Exit");
            Engine.Run(5f);
            Tap("IapButton", "Packs/Pack3", "IapPage/Close", "RankingButton");
            Assert.Equal(0, Engine.ExceptionCount);
            Assert.NotNull(Host.Find("StartButton"));
        }
    }

    [Fact]
    public void StoreListsTheFivePacksWithPrices()
    {
        BootToMenu();
        Tap("IapButton");
        // All five packs show the same price text.
        for (int i = 1; i <= 5; i++) Assert.Equal("$30", Text("Packs/Pack" + i + "/Price"));
        Assert.Equal("x1500", Text("Packs/Pack5/Amount"));
    }

    [Fact]
    public void MenuTutorialAfterTheFirstRoundIsSavedAsFinished()
    {
        // The flag is set before boot so the Prestart view plays its tutorial; after 50 seconds in
        // all it has finished, saved FinishMenuTutorial and cleared the flag.
        GameData.m_playPrestartTutorial = true;
        BootToMenu();
        Engine.Run(10f);
        Assert.NotNull(Host.Find("Dialog/Text"));
        Assert.Null(Host.Find("QuitPage/m_mainText"));
        Engine.Run(40f);
        Assert.True(PlayerData.Instance.FinishMenuTutorial);
        Assert.False(GameData.m_playPrestartTutorial);
        Assert.Null(Host.Find("Dialog/Text"));
    }

    [Fact]
    public void MaterialsEnableOnlyAffordableUnlockedUpgrades()
    {
        // Loads player and game data without booting any view, so GameData's helpers are called
        // directly; the array has one entry per suit, seven in all.
        Make<PlayerData>().load();
        GameData.Init();
        PlayerData pd = PlayerData.Instance;
        Assert.Equal(new[] { false, false, false, false, false, false, false }, GameData.getMaterialEnableArray());
        pd.addCoin(100);
        GiveMaterials(pd, 1, 1);
        // 100 coins and one of each scene-1 material enable only suit 1.
        Assert.Equal(new[] { false, true, false, false, false, false, false }, GameData.getMaterialEnableArray());
        GiveMaterials(pd, 1, 0);
        pd.setItem((int)GameData.Item.Suit7, 0);
        GiveMaterials(pd, 1, 9);
        pd.setItem((int)GameData.Item.Suit1, GameData.SuitLvMax);
        // Entry 0 is false once suit 1 is at SuitLvMax, and entry 6 is false while Suit7 is not
        // owned.
        Assert.False(GameData.getMaterialEnableArray()[0]);
        Assert.False(GameData.getMaterialEnableArray()[6]);
        // Rice balls needed to max: 30 from level 9, 20 from level 10, 10 for suit 6 at level 99,
        // and int.MaxValue from level 100.
        Assert.Equal(30, GameData.getSuitNeedRiceBall(0, 9));
        Assert.Equal(20, GameData.getSuitNeedRiceBall(0, 10));
        Assert.Equal(10, GameData.getSuitNeedRiceBall(6, 99));
        Assert.Equal(int.MaxValue, GameData.getSuitNeedRiceBall(0, 100));
    }
}
