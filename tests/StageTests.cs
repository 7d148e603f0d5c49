/*
 * Drives whole runs of the main stage through the shared World harness: each test boots into a
 * game, lets time pass with Play or the Engine, and checks the camera, the enemies, Reward and the
 * screens the host can find. Next, WaitFor and TouchWhen work together to aim a touch. WaitFor
 * plays on until an enemy of the wanted kind is the nearest one ahead of the stage's check object.
 * TouchWhen then steps frames until that enemy is close enough and touches at its screen height.
 * The distance left at the touch picks the outcome: in normal play 0.8 gives a plain hit and 0.15
 * an on-time strike. One test builds a Reward on its own to check combo scoring and chest picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The main stage's jobs, played with touches at the enemies' heights.</summary>
public class StageTests : World
{
    /// <summary>
    /// Scans the children of the enemy root and returns the active, living enemy of the given kind
    /// that lies ahead of the check object with the smallest x, so the nearest one still to arrive.
    /// It returns null when the root is missing or nothing fits. An enemy exactly level with the
    /// check object (dx 0) no longer counts.
    /// </summary>
    static Enemy Next(StageManager stage, Func<Enemy, bool> kind)
    {
        Enemy next = null;
        GameObject root = GameObject.Find(GameData.m_enemyRootName);
        if (root == null) return null;
        foreach (Transform e in root.transform)
        {
            Enemy enemy = e.GetComponent<Enemy>();
            float dx = e.position.x - stage.m_checkObj.position.x;
            if (e.gameObject.activeSelf && !enemy.Dead && dx > 0 && kind(enemy) && (next == null || e.position.x < next.transform.position.x)) next = enemy;
        }
        return next;
    }

    /// <summary>
    /// Strike filter that leaves alone any enemy whose drop flags carry Rush or Chest1, so waiting
    /// does not set off a rush or pick up a chest.
    /// </summary>
    static readonly Func<Enemy, bool> NoRush = e => (e.m_dropItemFlag & (DropItem.DropItemType.Rush | DropItem.DropItemType.Chest1)) == 0;

    /// <summary>Plays (striking all but what brings a rush) until an enemy of that kind is the next
    /// one to come.</summary>
    static Enemy WaitFor(StageManager stage, Func<Enemy, bool> kind)
    {
        // Runs at most 120 rounds of half a second, about a minute of play. An enemy is returned
        // only when the nearest one of the wanted kind is also the nearest one of any kind, so no
        // other enemy stands between it and the check object when the touch follows.
        for (int i = 0; i < 120; i++)
        {
            Enemy e = Next(stage, kind);
            if (e != null && Next(stage, x => true) == e) return e;
            Play(0.5f, NoRush);
        }
        throw new Exception("no such enemy came");
    }

    /// <summary>
    /// Steps single frames until the enemy's lead over the check object has shrunk to dx or less,
    /// then touches at screen x 540 and the enemy's own screen height. Because whole frames are
    /// stepped, the lead at the touch can end slightly under dx. The invariant culture keeps the
    /// height's decimal point a dot whatever the device culture.
    /// </summary>
    static void TouchWhen(StageManager stage, Enemy enemy, float dx)
    {
        while (enemy.transform.position.x - stage.m_checkObj.position.x > dx) Engine.Step(Host.FrameTime);
        Host.Touch(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}",
            540, Camera.main.WorldToScreenPoint(enemy.transform.position).y));
    }

    [Fact]
    public void PlayAStageScrollsSpawnsAndCounts()
    {
        // Fifteen seconds of default play must move the camera more than 50 units, leave more than
        // five enemies under the root, and earn both score and coin, while the head coin text
        // stays hidden.
        StageManager stage = BootToGame();
        float x = Camera.main.transform.position.x;
        Play(15f);
        Assert.True(Camera.main.transform.position.x - x > 50);
        Assert.True(GameObject.Find(GameData.m_enemyRootName).transform.childCount > 5);
        Reward r = stage.m_rewardMgr;
        Assert.True(r.Score > 0 && r.Coin > 0);
        Assert.Null(Host.Find("Head/m_coinText"));
        // Once the game is paused, the HUD shows score and coin cut to whole numbers by the int
        // cast; for example, a score of 123.7 reads 123.
        Tap("PauseButton");
        Engine.Run(5f);
        Assert.Equal(((int)r.Score).ToString(), Text("HUD/Score"));
        Assert.Equal(((int)r.Coin).ToString(), Text("HUD/Coin"));
        Assert.Equal(0, Engine.ExceptionCount);

        // The last enemy, deleted and handed out again by the pool, is not linked to itself; a
        // piece of armour it doesn't wear is not there to remove.
        EnemyManager enemies = MonoSingleton<EnemyManager>.Instance;
        Enemy last = enemies.addEnemy(EnemyManager.EnemyType.Bird, Vector3.zero);
        enemies.deleteEnemy(last);
        Enemy next = enemies.addEnemy(EnemyManager.EnemyType.Bird, Vector3.zero);
        Assert.Same(last, next);
        Assert.NotSame(next, next.Prev);
        next.removeArmor("head");
    }

    [Fact]
    public void ATouchInTheBandHitsAndOnTimeStrikes()
    {
        StageManager stage = BootToGame();
        Reward r = stage.m_rewardMgr;
        // Plays until the rush is over and ten seconds have run, so the touches below land in
        // normal play, where a hit and a strike differ.
        Play(60f, NoRush, () => !stage.IsRush && Time.time > 10);
        Enemy first = WaitFor(stage, e => e.Type == EnemyManager.EnemyType.Giraffe);
        float before = r.Score;
        // Takes a snapshot of the strike count and of the two achievement counters read into birds
        // and giraffes, to compare against after a single touch.
        int strikes = r.StrikeCount, birds = AchievementSys.Instance.getValue(2), giraffes = AchievementSys.Instance.getValue(3);
        // Touching with 0.8 left is a hit but not a strike: the enemy dies, only the counter read
        // into giraffes rises by one, no strike is added, the combo stays zero and the score rises
        // by exactly 101.
        TouchWhen(stage, first, 0.8f);
        Assert.True(first.Dead);
        Assert.Equal(new[] { birds, giraffes + 1 }, new[] { AchievementSys.Instance.getValue(2), AchievementSys.Instance.getValue(3) });
        Assert.Equal(strikes, r.StrikeCount);
        Assert.Equal(0, r.Combo);
        Assert.Equal(101, r.Score - before);

        Enemy second = WaitFor(stage, e => e.Type == EnemyManager.EnemyType.Giraffe);
        Assert.Null(Host.Find("head"));
        // With 0.15 left the touch is on time, so it adds one strike and starts the combo at 1.
        TouchWhen(stage, second, 0.15f);
        Assert.True(second.Dead);
        Assert.Equal(strikes + 1, r.StrikeCount);
        Assert.Equal(1, r.Combo);
    }

    [Fact]
    public void MatchingAttackKnocksArmourOffAndItCountsInTheResult()
    {
        StageManager stage = BootToGame();
        Enemy armoured = WaitFor(stage, e => (e.m_dropItemFlag & DropItem.DropItemType.HeadArmor) != 0);
        Assert.NotNull(Common.deepFind(armoured.gameObject, "head"));
        // An on-time touch on an enemy with head armour takes off the head piece but leaves the
        // enemy alive.
        TouchWhen(stage, armoured, 0.15f);
        Assert.False(armoured.Dead);
        Assert.Null(Common.deepFind(armoured.gameObject, "head"));
        Play(20f);
        // The filter strikes nothing, so play goes on until the player is hit and the no-continue
        // offer shows. The offer must appear within 60 seconds.
        Assert.True(Play(60f, e => false, () => Host.Find("NoContinue") != null));
        // A copy of the reward items, taken before declining, must hold something in entries 2 to
        // 16. It must also equal what GameData keeps once the flow has moved to Reward.
        float[] items = (float[])stage.m_rewardMgr.Items.Clone();
        Assert.True(items.Skip(2).Take(15).Sum() > 0);
        Tap("NoContinue");
        Engine.Run(5f);
        Assert.Equal(FlowManager.Flow.Reward, FlowManager.Instance.m_curFlow);
        Assert.Equal(items, GameData.m_rewardItem);
    }

    [Fact]
    public void DropsAreCollectedAndChestsOpenAtTheSceneChange()
    {
        StageManager stage = BootToGame();
        Reward r = stage.m_rewardMgr;
        List<bool> doubles = new List<bool>();
        // Records every double-state change in the order it is raised, as true or false.
        r.OnDoubleStateChanged += doubles.Add;
        bool rush = false, chest = false, opened = false, shown = false;
        // A null filter plays as default. Each frame latches four things: whether a rush has been
        // seen, whether a chest has been held, whether a held chest has since gone, and whether
        // any of the six open-chest objects has shown. Play stops once an open chest has shown and
        // at least one double-state change has come.
        Play(90f, null, () =>
        {
            rush |= stage.IsRush;
            chest |= r.HasChest;
            opened |= chest && !r.HasChest;
            shown |= Enumerable.Range(0, 6).Any(i => Host.Find("Proxy3/Chest3/OpenChest_3_" + i) != null);
            return shown && doubles.Count > 0;
        });
        Assert.True(r.Coin > 50);
        Assert.True(rush);
        Assert.True(opened && shown);
        // The first change turned the double on. The next stretch of play avoids double-money and
        // chest drops so the double can wear off, and that must be reported as false within 40
        // seconds.
        Assert.True(doubles[0]);
        Assert.True(Play(40f, e => (e.m_dropItemFlag & (DropItem.DropItemType.DoubleMoney | DropItem.DropItemType.Chest1)) == 0,
            () => doubles.Contains(false)));
    }

    [Fact]
    public void RushIsFasterStrikesEveryHitAndEasesBack()
    {
        StageManager stage = BootToGame();
        Reward r = stage.m_rewardMgr;
        // Waits for a rush, then checks that the camera tween moves at the stage speed times
        // RushSpeedRatio, to three decimal places.
        Assert.True(Play(60f, null, () => stage.IsRush));
        float normal = GameData.getStageSpeed();
        Assert.Equal(normal * GameData.RushSpeedRatio, GameData.m_cameraTransTween.m_velocity.x, 3);
        Enemy next = WaitFor(stage, e => e.Type == EnemyManager.EnemyType.Giraffe);
        int strikes = r.StrikeCount;
        // During a rush, the same early touch that gives no strike in normal play still counts one
        // strike.
        TouchWhen(stage, next, 0.8f);
        Assert.True(next.Dead);
        Assert.Equal(strikes + 1, r.StrikeCount);
        // Avoiding rush and chest drops lets the rush end, after which the camera returns to the
        // plain stage speed.
        Assert.True(Play(30f, e => (e.m_dropItemFlag & (DropItem.DropItemType.Rush | DropItem.DropItemType.Chest1)) == 0, () => !stage.IsRush));
        Assert.Equal(GameData.getStageSpeed(), GameData.m_cameraTransTween.m_velocity.x, 3);
    }

    [Fact]
    public void InvincibleSurvivesAGiraffe()
    {
        // Boots with 300 extra coins and Item2. Striking nothing, play runs until the Omamori
        // object shows and then until it goes. One second later the player must be alive and no
        // continue offer must be showing.
        StageManager stage = BootToGame(pd => pd.addCoin(300), "Item2");
        Assert.True(Play(60f, e => false, () => Host.Find("Omamori") != null));
        Assert.True(Play(5f, null, () => Host.Find("Omamori") == null));
        Engine.Run(1f);
        Assert.False((Object.FindObjectOfType(typeof(PlayerCtrl)) as PlayerCtrl).Dead);
        Assert.Null(Host.Find("NoContinue"));
    }

    [Fact]
    public void GlovesStripArmourOnAPlainHit()
    {
        // With Item3, bought from 600 extra coins, an early hit on a body-armoured enemy kills it,
        // removes the body piece and clears the LegArmor flag from its drops.
        StageManager stage = BootToGame(pd => pd.addCoin(600), "Item3");
        Enemy armoured = WaitFor(stage, e => (e.m_dropItemFlag & DropItem.DropItemType.BodyArmor) != 0);
        TouchWhen(stage, armoured, 0.8f);
        Assert.True(armoured.Dead);
        Assert.Null(Common.deepFind(armoured.gameObject, "body"));
        Assert.Equal(DropItem.DropItemType.Na, armoured.m_dropItemFlag & DropItem.DropItemType.LegArmor);
    }

    [Fact]
    public void NetCatchesAGoldBirdAndFrontAlphaFadesTheFront()
    {
        // Buys Item1 and Item4 from 1000 extra coins. After one second, the front track sprite of
        // the first background must be at half alpha.
        StageManager stage = BootToGame(pd => pd.addCoin(1000), "Item1", "Item4");
        Play(1f);
        Assert.Equal(0.5f, GameObject.Find("Background1(Clone)").transform.Find("Track1/Front").GetComponent<SpriteRenderer>().color.a);
        Enemy gold = null;
        // Strikes everything except gold birds until one is found ahead. The assignment inside the
        // stop condition keeps that bird in gold.
        Assert.True(Play(300f, e => e.Type != EnemyManager.EnemyType.GoldBird, () =>
            (gold = Next(stage, e => e.Type == EnemyManager.EnemyType.GoldBird)) != null));
        // Now only the gold bird is struck. Once dead it stays active, but its collider is off.
        Assert.True(Play(20f, e => e != gold, () => gold.Dead));
        Assert.True(gold.gameObject.activeSelf);
        Assert.False(gold.collider2D.enabled);
    }

    [Fact]
    public void GoldBirdAndWarningNoticesFlash()
    {
        StageManager stage = BootToGame();
        bool gold = false, warning = false;
        // Either notice can come and go at any moment, so each is latched once seen, and both must
        // have shown within 300 seconds.
        Assert.True(Play(300f, null, () =>
        {
            gold |= Host.Find("HUD/GoldBirdNotify") != null;
            warning |= Host.Find("HUD/WarningNotify") != null;
            return gold && warning;
        }));
    }

    [Fact]
    public void ScenesChangeOnTheirTimerAndEveryThirdSpeedsUp()
    {
        StageManager stage = BootToGame();
        List<string> scenes = new List<string>();
        // Collects each new scene number from the scene message until the speed-up text appears.
        // Exactly scenes 1 and 2 must have shown first, and the speed ratio must then equal the
        // initial ratio plus one acceleration step, to four decimals.
        Assert.True(Play(200f, null, () =>
        {
            string n = Text("SceneMessage/Number");
            if (!string.IsNullOrEmpty(n) && !scenes.Contains(n)) scenes.Add(n);
            return Host.Find("SceneMessage/SpeedUp/m_sceneSpeedUpText") != null;
        }));
        Assert.Equal(new[] { "1", "2" }, scenes);
        Assert.Equal(GameData.InitSpeedRatio + GameData.AccelerateRatio, GameData.m_speedRatio, 4);
    }

    static void Die(StageManager stage)
    {
        // Strikes nothing for up to 90 seconds, so the player is bound to be hit, and asserts that
        // the no-continue offer appears.
        Assert.True(Play(90f, e => false, () => Host.Find("NoContinue") != null));
    }

    [Fact]
    public void ARiceBallContinuesTheRun()
    {
        // Runs under the th-TH culture and a local server. The coin text shows on the continue
        // screen. Taking a continue uses one rice ball from the maximum, closes the offer and
        // restarts the scroll, so the camera moves more than 5 units in 2 seconds.
        using (new DeviceCulture("th-TH"))
        using (new LocalServer())
        {
            StageManager stage = BootToGame();
            Die(stage);
            Assert.NotNull(Host.Find("Head/m_coinText"));
            Tap("Continue/Retry");
            Engine.Run(4f);
            Assert.Equal(GameData.MaxRiceBall - 1, PlayerData.Instance.CurRiceBallNumber);
            Assert.Null(Host.Find("NoContinue"));
            float x = Camera.main.transform.position.x;
            Play(2f);
            Assert.True(Camera.main.transform.position.x > x + 5);
            Assert.Equal(FlowManager.Flow.Game, FlowManager.Instance.m_curFlow);
        }
    }

    [Fact]
    public void AVideoContinuesTheRunAndDecliningEndsIt()
    {
        using (new LocalServer())
        {
            StageManager stage = BootToGame();
            Die(stage);
            // After the video continue the offer is gone and the player is alive. A second death
            // then brings a fresh offer.
            Engine.Run(2f);
            Tap("FreeVideo/Video");
            Engine.Run(4f);
            Assert.Null(Host.Find("NoContinue"));
            Assert.False((Object.FindObjectOfType(typeof(PlayerCtrl)) as PlayerCtrl).Dead);
            Die(stage);
            // The first offer has ended: nothing of it hides the second offer's connecting line.
            Engine.Run(0.5f);
            Assert.NotNull(Host.Find("Continue/Connecting/m_connectingText"));
            // Back declines the second offer, and the flow ends in Reward.
            Host.Back();
            Engine.Run(5f);
            Assert.Equal(FlowManager.Flow.Reward, FlowManager.Instance.m_curFlow);
        }
    }

    [Fact]
    public void PauseResumeAndQuitToTheMenu()
    {
        StageManager stage = BootToGame();
        // While paused, a second of engine time leaves the camera still. Back from the pause
        // screen starts a countdown from 3 that is gone after 3.5 seconds, with the camera moving
        // again. Back during play opens the pause screen with its exit, which leads to the menu.
        Play(3f);
        Tap("PauseButton");
        float x = Camera.main.transform.position.x;
        Engine.Run(1f);
        Assert.Equal(x, Camera.main.transform.position.x);
        Assert.NotNull(Host.Find("Pause/Resume"));
        Host.Back();
        Assert.Equal("3", Text("ResumeTime"));
        Engine.Run(3.5f);
        Assert.Null(Host.Find("ResumeTime"));
        Assert.True(Camera.main.transform.position.x > x);
        Host.Back();
        Assert.NotNull(Host.Find("Pause/Exit"));
        Tap("Pause/Exit");
        Engine.Run(3f);
        Assert.Equal(FlowManager.Flow.Menu, FlowManager.Instance.m_curFlow);
    }

    [Fact]
    public void ComboScoresGrowAndChestsNeverRepeatADoubleInForce()
    {
        // Builds only player data, game data, a Reward and a SuitEffect, then steps one frame so
        // they start.
        Make<PlayerData>().load();
        GameData.Init();
        Reward r = new GameObject().AddComponent<Reward>();
        Make<SuitEffect>();
        Engine.Step(Host.FrameTime);
        // The first combo scores 0. From the second on, each combo scores the base plus the combo
        // count times the add, so the third gives base + 3 × add. MaxCombo follows the count.
        Assert.Equal(0, r.addCombo());
        Assert.Equal(GameData.ComboBaseScore + 2 * GameData.ComboAddScore, r.addCombo());
        Assert.Equal(GameData.ComboBaseScore + 3 * GameData.ComboAddScore, r.addCombo());
        Assert.Equal(3, r.MaxCombo);
        r.clearCombo();
        Assert.Equal(0, r.Combo);
        // With a double in force, a hundred chest openings must never return 1 and must never
        // leave DoubleMoney as the chest item.
        r.addDouble(1);
        for (int i = 0; i < 100; i++)
        {
            r.addChest(1);
            Assert.NotEqual(1, r.openChest());
            Assert.NotEqual((int)DropItem.DropItemType.DoubleMoney, r.ChestItem);
        }
    }
}
