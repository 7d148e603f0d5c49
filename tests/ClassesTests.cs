using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules of the game's own helper classes that the jobs rest on.</summary>
public class ClassesTests : World
{
    [Fact]
    public void CsvCursorReadsOnFromTheLastCellRead()
    {
        CSVLoader csv = new CSVLoader();
        csv.setAllStr("a,1,2.5,x\r\nb,\"one, two\",3\n");
        Assert.True(csv.searchKey("a"));
        // The count is 3 because the key cell "a" is not counted, leaving "1", "2.5" and "x".
        Assert.Equal(3, csv.getParameterCount());
        // Reads without an index take the cell after the last one read, in row order.
        Assert.Equal(1, csv.getInt());
        Assert.Equal(2.5f, csv.getFloat());
        Assert.Equal("x", csv.getString());
        // After searchKey("a") again, index 1 is "2.5" because indexes start at the first cell
        // after the key. The next plain read on the following line then gives "x", so an indexed
        // read also moves the cursor.
        Assert.Equal(2.5f, csv.searchKey("a") ? float.Parse(csv.getString(1), System.Globalization.CultureInfo.InvariantCulture) : 0);
        Assert.Equal("x", csv.getString());
        // An index past the row's last cell returns the given default instead of failing.
        Assert.Equal("def", csv.getString(7, "def"));
        Assert.True(csv.searchKey("b"));
        // Row b ends in a bare \n while row a ended in \r\n, so both endings split rows. The
        // quoted cell keeps its comma.
        Assert.Equal("one, two", csv.getString(0));
        Assert.Equal(3, csv.getInt());
        Assert.False(csv.searchKey("c"));
    }

    [Fact]
    public void PlayerDataSaveIsReadBackExactlyAfterARestart()
    {
        PlayerData pd = Make<PlayerData>();
        pd.load();
        pd.addCoin(1234);
        pd.setItem((int)GameData.Item.Suit3, 7);
        pd.setItem((int)GameData.Item.Scene2_leg, 0.1f);
        pd.CurSuit = 2;
        pd.Score = 98765.5f;
        pd.Language = "EN, \"quoted\"";
        pd.FinishInGameTutorial = true;
        pd.RiceBallUseTime = new DateTime(2026, 12, 14, 10, 11, 12, DateTimeKind.Utc);
        pd.useRiceBall(2, pd.RiceBallUseTime);
        // The whole object is turned into a string so that every field, not only those asserted
        // below, must survive the reload.
        string saved = Common.toString(pd);

        Engine.Reset();
        PlayerData again = Make<PlayerData>();
        again.load();
        Assert.Equal(saved, Common.toString(again));
        Assert.Equal(1234, again.getCoin());
        // The value stored under Item.Suit3 is what getSuitLevel(2) reads.
        Assert.Equal(7, again.getSuitLevel(2));
        Assert.Equal(0.1f, again.getItem((int)GameData.Item.Scene2_leg));
        Assert.Equal(2, again.CurSuit);
        Assert.Equal("EN, \"quoted\"", again.Language);
        // useRiceBall(2, ...) spent two of the MaxRiceBall balls, and the count must survive the
        // reload.
        Assert.Equal(GameData.MaxRiceBall - 2, again.CurRiceBallNumber);
        Assert.Equal(pd.RiceBallUseTime, again.RiceBallUseTime);
    }

    [Fact]
    public void AnEmptySaveStartsANewPlayer()
    {
        PlayerData pd = Make<PlayerData>();
        // An empty save text gives the new-player state: suit 0 at level 1, language TW and every
        // rice ball available.
        Common.fromString(pd, "");
        pd.load();
        Assert.Equal(1, pd.getSuitLevel(0));
        Assert.Equal("TW", pd.Language);
        Assert.Equal(GameData.MaxRiceBall, pd.CurRiceBallNumber);
    }

    [Fact]
    public void MiniJsonReadsTheAdSettingsAndWritesTheLogLists()
    {
        IDictionary dict = Common.fromMiniJson("{\"android\": {\"2.0.11\": {\"AdColony\": \"False\", \"n\": [1, 2.5, true, null]}}}") as IDictionary;
        IDictionary version = (IDictionary)((IDictionary)dict["android"])["2.0.11"];
        Assert.Equal("False", version["AdColony"]);
        // The integer comes back as a long (1L) and 2.5 as a double, while true and null are kept
        // as they are.
        Assert.Equal(new List<object> { 1L, 2.5, true, null }, version["n"]);
        // Text that is not JSON gives null instead of throwing.
        Assert.Null(Common.fromMiniJson("<html>not json</html>"));
        Assert.Equal("[3,0,12]", Common.toMiniJson(new List<int> { 3, 0, 12 }));
    }

    [Fact]
    public void ChanceRollsFollowTheirWeights()
    {
        for (int i = 0; i < 50; i++)
        {
            // With all weight on index 1, that index is always chosen. A chance of 0 in 1000 never
            // hits, and 1000 in 1000 always does.
            Assert.Equal(1, Common.randomGroup(new float[] { 0, 100, 0 }));
            Assert.False(Common.random(0, 1000));
            Assert.True(Common.random(1000, 1000));
        }
        int[] counts = new int[2];
        for (int i = 0; i < 2000; i++) counts[Common.randomGroup(new float[] { 1, 3 })]++;
        // Weights 1 and 3 put index 1 at 3/4 of 2000, that is 1500 rolls. The range allows 200
        // either way.
        Assert.InRange(counts[1], 1300, 1700);
    }

    [Fact]
    public void NamedChildrenAreFoundAndShownOneAtATime()
    {
        GameObject root = new GameObject("root");
        GameObject a = new GameObject("1"), b = new GameObject("2"), deep = new GameObject("Hint");
        a.transform.parent = root.transform;
        b.transform.parent = root.transform;
        deep.transform.parent = b.transform;
        b.SetActive(false);
        // deepFind searches every level, including below the inactive b, while find looks only at
        // root's direct children.
        Assert.Same(deep, Common.deepFind(root, "Hint"));
        Assert.Null(Common.find(root, "Hint"));
        Assert.Null(Common.deepFind(root, "none"));
        // Only the named child ends up active: b is switched on although it was inactive, and a is
        // switched off.
        Common.setChildInaciveButThis(root, "2");
        Assert.False(a.activeSelf);
        Assert.True(b.activeSelf);
        // 125.4 seconds is 2 minutes 5 seconds. The fraction is dropped and both parts are padded
        // to two digits.
        Assert.Equal("02:05", Common.TimeStr(125.4f));
    }

    [Fact]
    public void PoolHandsBackWhatWasReturned()
    {
        GameObject prefab = new GameObject("coin");
        prefab.AddComponent<SpriteRenderer>();
        ReuseManager pool = new ReuseManager();
        GameObject first = pool.get(prefab) as GameObject;
        Assert.Equal("coin(Clone)", first.name);
        GameObject second = pool.get(prefab) as GameObject;
        Assert.NotSame(first, second);
        pool.back(first);
        // A returned object is handed out again before any new clone is made.
        Assert.Same(first, pool.get(prefab));
        // Returning a component puts its GameObject back in the pool.
        pool.back(second.GetComponent<SpriteRenderer>());
        Assert.Same(second, pool.get(prefab));
        pool.back(second);
        // After clear, the pool holds nothing, so the next get makes a new clone.
        pool.clear();
        Assert.NotSame(second, pool.get(prefab));
    }

    [Fact]
    public void ContactIsReportedOnlyWhileEnabled()
    {
        GameObject enemy = new GameObject("enemy");
        enemy.AddComponent<BoxCollider2D>().isTrigger = true;
        CollisionBehaviour cb = enemy.AddComponent<CollisionBehaviour>();
        GameObject hitbox = new GameObject("punch");
        hitbox.tag = "col_provider";
        hitbox.AddComponent<BoxCollider2D>();
        // The hitbox starts 5 units away, so the first step must report nothing.
        hitbox.transform.position = new Vector3(5, 0, 0);
        List<GameObject> contacts = new List<GameObject>();
        cb.OnContact += c => contacts.Add(c.OtherObj);

        Engine.Step(0.02f);
        Assert.Empty(contacts);
        hitbox.transform.position = new Vector3(0.5f, 0, 0);
        Engine.Run(0.1f, 0.02f);
        // Five frames of overlap report one contact, not one per frame.
        Assert.Equal(new[] { hitbox }, contacts);
        Assert.Equal("col_provider", cb.OtherObj.tag);

        hitbox.transform.position = new Vector3(5, 0, 0);
        Engine.Step(0.02f);
        // Moving away and back while disabled must add no contact.
        cb.enabled = false;
        hitbox.transform.position = Vector3.zero;
        Engine.Step(0.02f);
        Assert.Single(contacts);
    }

    [Fact]
    public void HopEndsWhereItBegan()
    {
        JumpTween hop = Make<JumpTween>();
        hop.m_targetPos = new Vector3(0, 50, 0);
        hop.m_totalTime = 0.25f;
        hop.play();
        Engine.Run(0.125f);
        // Halfway through the 0.25 s hop the object is still playing and near its 50-unit peak.
        Assert.True(hop.IsPlaying);
        Assert.InRange(hop.transform.localPosition.y, 45f, 50f);
        Engine.Run(0.2f);
        Assert.False(hop.IsPlaying);
        // The hop lands exactly on its starting place, the origin.
        Assert.Equal(Vector3.zero, hop.transform.localPosition);
    }

    [Fact]
    public void CountsAndNumbersStopAtTheirTarget()
    {
        // Counting down by a gap too small for one frame's step still moves toward the target.
        CountingTween count = Make<CountingTween>();
        count.m_label = count.gameObject.AddComponent<UILabel>();
        // Passing false sets 10 at once. The coroutine then counts down by a gap of 1.
        count.setValue(10, false);
        count.StartCoroutine(count.setValue(9));
        Engine.Run(0.1f);
        Assert.Equal("9", count.m_label.text);

        // A rolling number reports its end once; a string shorter than the slots leaves the rest
        // empty.
        UINumber number = Make<UINumber>();
        for (int i = 0; i < 25; i++) number.NumSprite.Add(new Sprite());
        int ends = 0;
        number.OnUpdateNumberEnd += () => ends++;
        number.SetNumber(30, true);
        Engine.Run(3f);
        // Three seconds of rolling toward 30 raise the end event exactly once.
        Assert.Equal(1, ends);
        number.UseString = true;
        number.DigitLength = 4;
        number.setString("12");
        // DigitLength 4 makes four digit children. "12" fills the first ones and leaves the last
        // with no sprite.
        Assert.Equal(4, number.transform.childCount);
        Assert.NotNull(number.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
        Assert.Null(number.transform.GetChild(3).GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void FallShakeAndFlightEndWhereTheyShould()
    {
        // A fall-down effect set up by its player drops onto the object's place, also when the
        // object is used again.
        GameObject enemy = new GameObject("enemy");
        FadeInEffectPlayer player = enemy.AddComponent<FadeInEffectPlayer>();
        player.m_fadeInType = FadeInEffectPlayer.FadeInType.FallDown;
        // Init adds and sets up the FallDownEffect that is read below. Disabling the player leaves
        // that effect to run on its own.
        player.init();
        player.enabled = false;
        FallDownEffect fall = enemy.GetComponent<FallDownEffect>();
        Engine.Step(0.02f);
        // One frame after setup, the enemy sits 6 units above its place.
        Assert.Equal(6f, enemy.transform.position.y, 3);
        fall.play();
        Engine.Run(1.1f, 0.02f);
        Assert.Equal(0f, enemy.transform.position.y, 3);
        // Init and play again must lift it back up, so the first frame after replay is still above
        // 5.
        fall.init();
        fall.play();
        Engine.Step(0.02f);
        Assert.True(enemy.transform.position.y > 5f);

        // A shake turning below zero stays within its small angle.
        GameObject shaken = new GameObject("shaken");
        shaken.SetActive(false);
        ShockTween shake = shaken.AddComponent<ShockTween>();
        shake.HasRandom = false;
        shake.MaxOnceRange = new Vector3(1, 0, 0);
        shake.OnceRotate = new Vector3(0, 0, -10);
        shake.Times = 2;
        // The shake is set up while inactive and starts when activated.
        shaken.SetActive(true);
        for (int i = 0; i < 60; i++)
        {
            Engine.Step(0.02f);
            float z = shaken.transform.localEulerAngles.z;
            // Euler angles come back within 0 to 360, so values above 180 are mapped below zero:
            // for example, 355 is read as -5.
            Assert.InRange(z > 180 ? z - 360 : z, -10.01f, 0.01f);
        }

        // A flight arrives once.
        TranslateToTaget flight = new GameObject("coin").AddComponent<TranslateToTaget>();
        flight.Target = new GameObject("icon").transform;
        int arrivals = 0;
        flight.OnArrive += () => arrivals++;
        Engine.Run(0.5f);
        // Half a second after reaching its target, the flight has raised OnArrive only once.
        Assert.Equal(1, arrivals);
    }

    [Fact]
    public void AHitEndsALoopingSoundOnTheSharedSource()
    {
        FXManager fx = (Object.Instantiate(Resources.Load(GameData.FXManagerPath)) as GameObject).GetComponent<FXManager>();
        // One frame lets the instantiated manager finish starting before it is used.
        Engine.Step(Host.FrameTime);
        fx.Enable = true;
        fx.beginAudioEffect(FXManager.AudioEffectType.Counting);
        fx.addSpriteEffect(FXManager.SpriteEffectType.DeadStrike, Vector3.zero);
        // The DeadStrike hit stops the Counting loop on the shared audio source.
        Assert.False(fx.audio.loop);
        fx.beginAudioEffect(FXManager.AudioEffectType.Counting);
        // Starting Counting again turns looping back on and plays.
        Assert.True(fx.audio.loop && fx.audio.isPlaying);
    }

    [Fact]
    public void TheUICameraKeepsItsSizeOnA9x16Screen()
    {
        Camera ui = Make<Camera>();
        ui.gameObject.AddComponent<FixNGUICamera>();
        Engine.Step(Host.FrameTime);
        // The size of 1 assumes the host screen is 9x16, as the test's name states.
        Assert.Equal(1f, ui.orthographicSize, 3);
    }

    public sealed class Counted : MonoSingleton<Counted>
    {
        public int m_inits;
        public override void Init() { m_inits++; }
    }

    public sealed class EarlyReader : MonoBehaviour
    {
        public Counted m_found;
        /// <summary>
        /// EarlyReader is added first, so this read of Instance happens before Counted's own Awake.
        /// </summary>
        void Awake() { m_found = Counted.Instance; }
    }

    [Fact]
    public void ASingletonReadBeforeItsAwakeStillInitsOnce()
    {
        GameObject boot = new GameObject("boot");
        boot.SetActive(false);
        EarlyReader reader = boot.AddComponent<EarlyReader>();
        Counted counted = boot.AddComponent<Counted>();
        boot.SetActive(true);
        Assert.Same(counted, reader.m_found);
        // Init ran once, although Instance was read before Counted's Awake and Awake still ran
        // afterwards.
        Assert.Equal(1, counted.m_inits);
    }
}
