/*
 * Plays rounds to their end and checks the reward scenes that follow. Each test reaches a reward
 * flow either by playing (bird rush, or a normal stage until NoContinue) or by filling
 * GameData.m_rewardItem and changing the flow directly; as the asserts read that array, slot 0
 * holds coins, slot 1 the round's score, slots 2 to 16 armour counts and slots 17 to 19 the
 * bird-rush results. The panels' texts are then compared with the coins and score saved for the
 * player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The bird-rush stage and the reward scene after each kind of round.</summary>
public class RewardTests : World
{
    [Fact]
    public void BirdRushPlaysItsScenesAndEndsInTheBirdReward()
    {
        using (new LocalServer())
        {
            BootToMenu(pd => pd.addRiceBall(10));
            Tap("BirdRushButton", "Stage2", "ConfirmPanel/Yes");
            Engine.Run(1f);
            BirdRushStage stage = Object.FindObjectOfType(typeof(BirdRushStage)) as BirdRushStage;
            Reward r = stage.m_rewardMgr;
            List<string> scenes = new List<string>();
            // The check returns true to stop once the flow is BirdReward; until then it records
            // each distinct scene counter ending in /3 and requires the HUD label to be absent or
            // the stage label.
            Assert.True(Play(200f, null, () =>
            {
                if (FlowManager.Instance.m_curFlow == FlowManager.Flow.BirdReward) return true;
                string n = Text("HUD/Score");
                if (n != null && n.EndsWith("/3") && !scenes.Contains(n)) scenes.Add(n);
                Assert.Contains(Text("HUD/m_scoreLabelText"), new[] { null, "關卡" });
                return false;
            }));
            Assert.Equal(new[] { "1/3", "2/3", "3/3" }, scenes);
            // Slots 17 to 19 must equal the stage's BirdNum, StrikeCount and MaxCombo, and at
            // least two scene coins must have been earned.
            Assert.Equal(new[] { r.BirdNum, r.StrikeCount, r.MaxCombo }, GameData.m_rewardItem.Skip(17).Take(3).Select(f => (int)f));
            Assert.True(r.Coin >= 2 * GameData.BirdStageSceneCoin);
            Engine.Run(10f);
            // After the reward scene has run, no goal line shows + 0.
            foreach (string goal in new[] { "TakeDownCoin", "StrikeCoin", "MaxComboCoin" })
                Assert.NotEqual("+ 0", Text("BirdPanel/" + goal));
        }
    }

    [Fact]
    public void RewardAfterAStageCreditsAndSavesThenShowsAchievementsAndTheMenu()
    {
        StageManager stage = BootToGame(pd => pd.addCoin(7));
        Play(30f);
        // NoContinue is awaited for up to 90 seconds; tapping it ends the round, and the next wait
        // lasts until StageManager is destroyed.
        Assert.True(Play(90f, e => false, () => Host.Find("NoContinue") != null));
        Tap("NoContinue");
        Assert.True(Play(10f, null, () => Object.FindObjectOfType(typeof(StageManager)) == null));
        // The round's values are copied here, so the later checks compare against what the round
        // produced.
        float[] items = (float[])GameData.m_rewardItem.Clone();
        Assert.True(Play(60f, null, () => Host.Find("Reward(Clone)/Next") != null));
        PlayerData pd = PlayerData.Instance;
        Assert.Equal(7 + (int)items[0], pd.getCoin());
        Assert.Equal((7 + (int)items[0]).ToString(), Text("Reward(Clone)/Head/m_coinText"));
        Assert.Equal(items.Skip(2).Take(15), Enumerable.Range(2, 15).Select(i => pd.getItem(i)));
        // Expected total is the score slot plus coins times m_coinScore plus each armour count
        // times m_armorScore; it also becomes the saved best score.
        int total = (int)items[1] + (int)items[0] * GameData.m_coinScore + (int)items.Skip(2).Take(15).Sum(a => a * GameData.m_armorScore);
        Assert.Equal(total.ToString(), Text("NormalPanel/TotalScore"));
        Assert.Equal(total, pd.Score);
        Assert.NotNull(Host.Find("NormalPanel/m_newScoreText"));
        // last is the highest armour slot with a count; icons are numbered one below their slot
        // (slot 2 is icon 1), and only that one icon shows, with its count.
        int last = Enumerable.Range(2, 15).Last(i => items[i] > 0);
        Assert.True(last < 16);
        Assert.Equal(new[] { last - 1 }, Enumerable.Range(1, 15).Where(i => Host.Find("ArmorIcon/" + i) != null));
        Assert.Equal(((int)items[last]).ToString(), Text("NormalPanel/ArmorNumber"));

        Tap("Reward(Clone)/Next");
        Engine.Run(1f);
        Assert.NotNull(Host.Find("Reward(Clone)/AchievementPage/Grid/Item2"));
        Tap("Reward(Clone)/Menu");
        Engine.Run(5f);
        Assert.Equal(FlowManager.Flow.Menu, FlowManager.Instance.m_curFlow);
        // Leaving a normal reward for the menu sets the prestart tutorial flag; the reload after
        // Reset shows score and coins were saved.
        Assert.True(GameData.m_playPrestartTutorial);
        Engine.Reset();
        Make<PlayerData>().load();
        Assert.Equal(total, PlayerData.Instance.Score);
        Assert.Equal(7 + (int)items[0], PlayerData.Instance.getCoin());
    }

    [Fact]
    public void ARoundWithNoArmourShowsNoArmourIcon()
    {
        BootToMenu();
        // A 24-slot array with only 10 coins has no armour, so the panel still shows a total but
        // no icon.
        GameData.m_rewardItem = new float[24];
        GameData.m_rewardItem[0] = 10;
        FlowManager.Instance.changeFlow(FlowManager.Flow.Reward);
        Engine.Run(10f);
        Assert.NotNull(Text("NormalPanel/TotalScore"));
        Assert.Empty(Enumerable.Range(1, 15).Where(i => Host.Find("ArmorIcon/" + i) != null));
    }

    [Fact]
    public void BirdRewardPaysEachGoalMetTimesTheStageRate()
    {
        BootToMenu(pd => pd.addCoin(5));
        // Scene index 1 pays at the Stage2 rate; the take-down and combo goals are met exactly and
        // strike is one short, so its line pays + 0 and the 525 total is added to the 5 coins.
        GameData.m_birdStageSceneIndex = 1;
        GameData.m_rewardItem = new float[24];
        GameData.m_rewardItem[0] = 10;
        GameData.m_rewardItem[17] = GameData.BirdStageTakeDown;
        GameData.m_rewardItem[18] = GameData.BirdStageStrike - 1;
        GameData.m_rewardItem[19] = GameData.BirdStageCombo;
        FlowManager.Instance.changeFlow(FlowManager.Flow.BirdReward);
        Engine.Run(8f);
        Assert.Equal("+ 100", Text("BirdPanel/TakeDownCoin"));
        Assert.Equal("+ 0", Text("BirdPanel/StrikeCoin"));
        Assert.Equal("525", Text("BirdPanel/TotalCoin"));
        Assert.Equal(5 + 525, PlayerData.Instance.getCoin());
        Assert.False(GameData.m_playPrestartTutorial);
        // getBirdBaseCoin(1) is 250, and an index equal to the rate table's length, one past its
        // end, gives 0.
        Assert.Equal(250, GameData.getBirdBaseCoin(1));
        Assert.Equal(0, GameData.getBirdBaseCoin(GameData.BirdStageCoinRate.Length));
    }
}
