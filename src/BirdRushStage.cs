/*
 * Runs one bird-rush stage. init loads the player, background, stage data and block library over
 * several frames, then stageStart sets the camera moving. Each frame checkStage schedules random
 * enemy blocks ahead of the check point within the current node's difficulty range, and times each
 * background to move to the next scene or, after the last, fade out. Enemy contacts are judged by
 * timing to award coins, combo and a short strike freeze, and results go to GameData and the log
 * before the flow changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BirdRushStage : MonoBehaviour
{
    /// <summary>
    /// Recorded as the StageMode of each logged game.
    /// </summary>
    private const int StageModeIndex = 1;
    public Transform m_checkObj;
    public DropItemManager m_dropItemMgr;
    public Reward m_rewardMgr;

    GameObject m_mainRoleGO;
    GameObject m_enemyRootGO;

    PlayerData m_playerData;
    PlayerCtrl m_playerCtrl;
    StageData m_stageData;
    IndexFile m_indexFile;
    TranslateTween m_cameraTransTween;
    
    Dictionary<string, BlockData> m_blockDataDict = new Dictionary<string, BlockData>();

    AudioSource m_audio;

    InGameUIPage m_ui;
    BackgroundMgr m_backgroundMgr;
    
    /// <summary>
    /// Stage time up to which blocks have already been scheduled; each new block starts here and
    /// pushes it forward by its length.
    /// </summary>
    float m_curStageMaxTime = 0;

    AchievementSys m_achiSys;

    /// <summary>
    /// Seconds spent in the current background; reaching its configured time starts a scene change.
    /// </summary>
    float m_backgroundTimer = 0;
    int m_curBackgroundIndex;
    bool m_init = false;
    bool m_stageStart = false;

    /// <summary>
    /// Set once the first warning block is chosen; after that, checkStage redraws any warning block
    /// it picks.
    /// </summary>
    bool m_hasDropWarningBlock = false;

    bool m_pause = false;

    /// <summary>
    /// Scene counter shown as m_sceneNum/m_sceneMax; it starts at 1 and rises with each background
    /// change.
    /// </summary>
    int m_sceneNum = 1;
    int m_sceneMax = 1;

    /// <summary>
    /// m_backgroundPreChange means the scene's time is up and no new blocks spawn;
    /// m_backgroundChange means a fade or change has started and checkStage waits for
    /// OnBackgroundChanged to clear both.
    /// </summary>
    bool m_backgroundPreChange = false;
    bool m_backgroundChange = false;

    Vector3 m_v3Temp = Vector3.zero;

    void Update()
    {
        // Nothing runs until init finishes, the delayed stageStart has fired, and no pause or
        // strike freeze is active.
        if(!m_init || !m_stageStart || m_pause)
        {
            return;
        }

        checkStage();

        updateHUD();
    }

    /// <summary>
    /// With the Conditional attribute, calls to this method are removed unless SELSATIA_DEBUG is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("SELSATIA_DEBUG")]
    void updateRewardInfo()
    {
        string str = string.Empty;

        str += "ChangeBack: " + m_backgroundPreChange + "\n";
        str += "HasEnemy: " + EnemyManager.Instance.HasEnemy + "\n";
        str += "BackgroundTimer: " + m_backgroundTimer + "\n";
        str += "FPS : " + GameData.culFPS(Time.deltaTime) + "\n";
        
        float checkTime = GameData.getTimeFromPosX(m_checkObj.position.x);
        str += Mathf.FloorToInt(checkTime);
    }

    void OnApplicationPause(bool paused)
    {
        // On returning to the app mid-play, the in-game pause is triggered so play does not carry
        // on by itself.
        if(!paused && !m_pause && m_ui != null)
        {
            m_ui.pausePress();
        }
    }

    /// <summary>
    /// Work is spread over frames with WaitForEndOfFrame; if the stage data or index file fails to
    /// load, the coroutine stops early, m_init stays false and Update does nothing.
    /// </summary>
    public IEnumerator init()
    {
        m_playerData = PlayerData.Instance;

        GameData.birdResetVariable();

        m_mainRoleGO = Instantiate(Resources.Load(GameData.MainRolePrefabPath[m_playerData.CurSuit])) as GameObject;
        m_playerCtrl = m_mainRoleGO.GetComponent<PlayerCtrl>();
        m_playerCtrl.AttackDelayTime = GameData.AttackDelay;

        yield return new WaitForEndOfFrame();
        GameObject backgroundObj = Instantiate(Resources.Load(GameData.BackgroundPrefabPath)) as GameObject;
        m_backgroundMgr = backgroundObj.GetComponent<BackgroundMgr>();

        yield return new WaitForEndOfFrame();
        // The stage asset is chosen by appending the current flow value to the base path.
        string stageDataPath = GameData.StageDataPath + FlowManager.Instance.m_curFlow;
        m_stageData = Resources.Load(stageDataPath) as StageData;
        if (m_stageData == null)
        {
            yield break;
        }
        yield return new WaitForEndOfFrame();
        m_indexFile = Resources.Load(GameData.IndexFilePath) as IndexFile;
        if (m_indexFile == null)
        {
            yield break;
        }

        // Preloads every block listed in the index, keyed by name; a repeated name would make Add
        // throw.
        for (int i = 0; i < m_indexFile.lists.Count; ++i)
        {
            string name = m_indexFile.lists[i].name;
            BlockData blockData = Resources.Load(GameData.BlockDataPath + name) as BlockData;
            m_blockDataDict.Add(name, blockData);
        }

        m_enemyRootGO = GameObject.Find(GameData.m_enemyRootName);
        if (m_enemyRootGO == null)
        {
            m_enemyRootGO = new GameObject(GameData.m_enemyRootName);
        }

        yield return new WaitForEndOfFrame();
        Camera camera = Camera.main;
        GameData.setupCamera();
        camera.transform.position = GameData.CameraPos;

        m_cameraTransTween = camera.GetComponent<TranslateTween>();
        if (m_cameraTransTween == null)
        {
            m_cameraTransTween = camera.gameObject.AddComponent<TranslateTween>();
        }
        GameData.m_cameraTransTween = m_cameraTransTween;
        m_cameraTransTween.m_velocity.x = m_stageData.velocity;
        m_cameraTransTween.enabled = false;
        

        // The player and this stage object ride on the camera, so the camera tween carries them
        // along; the background is detached back to the scene root.
        m_mainRoleGO.transform.parent = camera.gameObject.transform;
        gameObject.transform.parent = camera.gameObject.transform;
        Common.changGOParent(backgroundObj, camera.gameObject, false, true);
        backgroundObj.transform.parent = null; 

        m_playerCtrl.init();

        yield return new WaitForEndOfFrame();
        m_audio = gameObject.audio;
        if(m_audio != null && m_stageData.music != null)
        {
            m_audio.clip = m_stageData.music;
        }
        m_audio.enabled= GameData.m_musicEanble;

        yield return new WaitForEndOfFrame();
        GameObject go = Instantiate(Resources.Load(GameData.InGameUIPath)) as GameObject;
        m_ui = go.GetComponent<InGameUIPage>();
        m_ui.pageInit();
        m_ui.birdInit();

        m_ui.OnPauseClick += OnPauseClick;
        m_ui.OnResumeClick += OnResumeClick;
        m_ui.OnMenuClick += OnMenuClick;
        m_ui.OnHeadClick += m_playerCtrl.headAttack;
        m_ui.OnPunchClick += m_playerCtrl.punchAttack;
        m_ui.OnKickClick += m_playerCtrl.kickAttack;

        m_ui.setHudEnable(false);

        FlowManager.Instance.ReturnKeyPress = m_ui.returnKeyPress;

        yield return new WaitForEndOfFrame();
        GameObject fxGo = FXManager.Instance.gameObject;
        fxGo.transform.parent = camera.transform;
        m_v3Temp.x = 0;
        m_v3Temp.y = 0;
        m_v3Temp.z = fxGo.transform.localPosition.z;
        fxGo.transform.localPosition = m_v3Temp;

        Instantiate(Resources.Load(GameData.FadeInDataPath));

        yield return new WaitForEndOfFrame();

        GameData.m_checkPointTrans = m_checkObj;
        GameData.m_checkPos = m_checkObj.position;
        GameData.m_speed = m_stageData.velocity;

        // Length of one beat in seconds: at 120 bpm this is 0.5. It is the gap inserted before
        // each block's enemies.
        GameData.m_partitionTime = 60f / GameData.m_bpm;

        m_achiSys = AchievementSys.Instance;

        // Set before background setup, but Update still waits for stageStart, which Invoke delays
        // by InGameWaitTime.
        m_init = true;

        m_backgroundMgr.CurSceneIndex = GameData.m_birdStageSceneIndex;
        m_backgroundMgr.init();
        m_backgroundMgr.OnBirdFadeOutEnd += OnBackgroundFadeOut;
        m_backgroundMgr.OnChanged += OnBackgroundChanged;

        m_curBackgroundIndex = GameData.m_birdStageSceneIndex;
        // Number of scenes in the chosen bird stage, used by checkStage to detect the last scene.
        m_sceneMax = GameData.BirdStageNumber[GameData.m_birdStageSceneIndex];

        Invoke("stageStart", GameData.InGameWaitTime);
    }

    void updateHUD()
    {
        m_ui.setCoin((int)m_rewardMgr.Coin);
        // Shows progress such as 2/5.
        m_ui.setSceneNumber(m_sceneNum + "/" + m_sceneMax);
        m_ui.setCombo(m_rewardMgr.Combo);
    }

    void stageStart()
    {
        m_stageStart = true;
        // Replaces the velocity taken from stage data in init with the current stage speed.
        setStageSpeed(GameData.getStageSpeed());
        m_cameraTransTween.enabled = true;
        m_backgroundMgr.setTweenEnable(true);

        FXManager.Instance.setLoadingEnable(false);
        FXManager.Instance.screenToBlack(false, 0.4f, 100);
        m_audio.Play();
        AdManager.Instance.showBannerAD();

        m_ui.setHudEnable(true);
    }

    void setStageSpeed(float speed)
    {
        m_cameraTransTween.m_velocity.x = speed;
        m_backgroundMgr.setTrackSpeed(0, speed);
    }

    void checkStage()
    {
        // While a change is in progress, no timing or spawning happens until OnBackgroundChanged
        // resets the flags.
        if(m_backgroundChange)
        {
            return;
        }
        if(m_backgroundPreChange)
        {
            // On the last scene the combo is cleared and the background fades out, which ends the
            // stage through OnBackgroundFadeOut. Earlier scenes wait until EnemyManager reports no
            // enemies before changing background.
            if(m_sceneNum == m_sceneMax)
            {
                m_rewardMgr.clearCombo();
                m_backgroundMgr.birdStageFadeOut();
                m_backgroundChange = true;
            }
            else
            {
                if(!EnemyManager.Instance.HasEnemy)
                {
                    m_backgroundChange = true;
                    m_backgroundMgr.changeBackground(m_curBackgroundIndex, true);


                    StartCoroutine(m_ui.birdChangeSceneProc(GameData.getStageSpeed()*-100));
                    m_ui.setComboEanble(false);
                }
            }
            return;
        }
        else
        {
            // The frame that sets m_backgroundPreChange still falls through to spawning once;
            // later frames return above.
            m_backgroundTimer += Time.deltaTime;
            if(m_backgroundTimer >= m_stageData.backgroundData[m_curBackgroundIndex].time)
            {
                m_backgroundPreChange = true;
                m_backgroundTimer = 0;
            }
        }

        // Blocks are scheduled ahead of the check point: with a check time of 10, GenerateTime 3
        // and speed ratio 1, blocks are added while the timeline end is below 13.
        if (m_curStageMaxTime < GameData.getTimeFromPosX(m_checkObj.position.x) + (GameData.GenerateTime * GameData.m_speedRatio) && m_stageData.lists.Count > 0)
        {
            // Picks the last node starting before the timeline end, or the first node if none
            // does; with node times 0, 30 and 60 and an end of 45, it picks the node at 30.
            StageData.Node nodeData = m_stageData.lists[0];
            int listCount = m_stageData.lists.Count;
            for (int i = 0; i < listCount; ++i)
            {
                if (m_stageData.lists[i].time >= m_curStageMaxTime)
                {
                    break;
                }
                else
                {
                    nodeData = m_stageData.lists[i];
                    continue;
                }
            }

            // Candidates must fall within that node's difficulty range and, when the stage lists
            // layers, use one of them.
            System.Predicate<IndexFile.BlockIndexData> conditionFunc;
            bool hasLayerCondition = m_stageData.layers != null && m_stageData.layers.Length > 0;
            List<string> layers = new List<string>();
            if (hasLayerCondition)
            {
                layers = new List<string>(m_stageData.layers);
            }
            conditionFunc =
                (x) =>
                {
                    bool layerCheck = !hasLayerCondition || (hasLayerCondition && layers.Contains(x.layer));
                    return x.difficulty >= nodeData.minLv && x.difficulty <= nodeData.maxLv && layerCheck;
                };

            List<IndexFile.BlockIndexData> list = m_indexFile.lists.FindAll(conditionFunc);

            IndexFile.BlockIndexData blockIndexData;
            BlockData blockData = null;
            // Draws until a usable block is found. The first warning block is accepted and sets
            // the flag, after which warning blocks are drawn again; missing block data logs an
            // error and skips this frame's spawn.
            do
            {
                blockIndexData = list[Random.Range(0, list.Count)];
                blockData = m_blockDataDict[blockIndexData.name];
                if (blockData == null)
                {
                    Debug.LogError("BlockData Load Failed " + GameData.BlockDataPath + blockIndexData.name);
                    return;
                }
                else if (blockData.m_warning && !m_hasDropWarningBlock)
                {
                    m_hasDropWarningBlock = true;
                    break;
                }

            } while (m_hasDropWarningBlock && blockData.m_warning);


            // A block without enemies only advances the timeline, with no beat gap.
            if (blockData.m_enemyInfoList.Count == 0)
            {
                m_curStageMaxTime += blockData.m_totalTime;
                return;
            }

            // Enemies of this block start one beat after the previous block's end.
            m_curStageMaxTime += GameData.m_partitionTime;

            bool addWarning = false;
            foreach (var info in blockData.m_enemyInfoList)
            {
                // If the timeline end is 12.5 after the beat gap, an enemy offset of 1.2 places
                // the enemy at 13.7.
                float time = m_curStageMaxTime + info.time;

                BlockData.Node enemyData = goldBirdCheck(info);

                bool isGoldBird = enemyData.enemyType == (int)EnemyManager.EnemyType.GoldBird;

                // Only the first enemy of a warning block carries the warning mark.
                bool markWarning = blockData.m_warning && !addWarning;
                if(markWarning)
                {
                    addWarning = markWarning;
                }

                EnemyManager.Instance.addEnemy(
                        enemyData,
                        time,
                        m_curBackgroundIndex,
                        OnEnemyContect,
                        isGoldBird,
                        markWarning);
            }

            // The block's total time is added on top of the beat gap.
            m_curStageMaxTime += blockData.m_totalTime;
        }
    }

    BlockData.Node goldBirdCheck(BlockData.Node node)
    {
        return node;
    }

    Vector3 TransWorldPosToNGUI(Vector3 pos)
    {
        pos = Camera.main.WorldToScreenPoint(pos);
        return FXManager.TransToScreenCenter(pos);
    }

    void hitEnemy(Enemy enemy, CollisionBehaviour collisionObj)
    {
        // The hit is excellent when the enemy's hit time is within ExcellentTimeDiff of the check
        // point's current time, early or late.
        float timeDiff = Mathf.Abs(enemy.HitTime - GameData.getTimeFromPosX(m_checkObj.position.x));
        bool excellent = timeDiff <= GameData.ExcellentTimeDiff;
        enemy.hit(excellent, false);

        m_rewardMgr.hitEnemy(excellent, enemy.Type);

        int coinNum = 0;
        FXManager fxMgr = FXManager.Instance;
        Vector3 hitPos = TransWorldPosToNGUI(collisionObj.OtherCollider2D.transform.position);
        // Excellent hits give 5 coins for birds and gold birds and 3 for other enemies, add to the
        // combo and start the strike freeze. Normal hits give 3 coins for birds and gold birds, 0
        // otherwise, and reset the combo.
        if (excellent)
        {
            fxMgr.addSpriteEffect(FXManager.SpriteEffectType.Excellent, hitPos); 
            if(enemy.Type == EnemyManager.EnemyType.Bird || 
                enemy.Type == EnemyManager.EnemyType.GoldBird)
            {
                coinNum = 5;
            }
            else
            {
                coinNum = 3;
            }
            m_rewardMgr.addCombo(1);
            m_achiSys.addValue(AchievementSys.Type.Strike, 1);
        }
        else
        {
            fxMgr.addSpriteEffect(FXManager.SpriteEffectType.Hit, hitPos);
            if (enemy.Type == EnemyManager.EnemyType.Bird ||
                enemy.Type == EnemyManager.EnemyType.GoldBird)
            {
                coinNum = 3;
            }
            m_rewardMgr.clearCombo();
            m_achiSys.addValue(AchievementSys.Type.Hit, 1);
        }
        m_achiSys.addValue(AchievementSys.Type.Bird, 1);

        
        // Coins spawn at the enemy and are collected through OnCoinContect.
        m_dropItemMgr.addCoin(coinNum, enemy.gameObject.transform.position, OnCoinContect);

        if (excellent)
        {
            StartCoroutine(strikeEffect());
        }
    }

    void dropItemContectSetting(CollisionBehaviour collisionObj)
    {
        DropItem dropItem = collisionObj.gameObject.GetComponent<DropItem>();
        dropItem.enabled = false;
        // Disabling the item and its collider stops it from being collected again while it flies
        // to the collector.
        dropItem.collider2D.enabled = false;
        dropItem.beginToTarget(collisionObj.OtherObj.transform);
    }

    /// <summary>
    /// Freezes movement, rewards and enemies for StrikeEffectTime while the music keeps playing;
    /// m_pause also halts checkStage and makes OnPauseClick return during the freeze.
    /// </summary>
    IEnumerator strikeEffect()
    {
        strikePause();
        yield return new WaitForSeconds(GameData.StrikeEffectTime);
        strikeResume();
    }

    void strikePause()
    {
        m_pause = true;
        m_cameraTransTween.enabled = false;
        m_backgroundMgr.setTweenEnable(false);
        m_rewardMgr.pause();
        EnemyManager.Instance.pause(true);

        FXManager.Instance.setStrikeEffectEnable(true);
    }

    void strikeResume()
    {
        m_pause = false;
        m_cameraTransTween.enabled = true;
        m_backgroundMgr.setTweenEnable(true);
        m_rewardMgr.resume();
        EnemyManager.Instance.pause(false);

        FXManager.Instance.setStrikeEffectEnable(false);
    }

    /// <summary>
    /// Unlike strikePause, this stops the music and leaves pausing enemies and drops to the caller.
    /// </summary>
    void stagePause()
    {
        m_pause = true; 
        m_cameraTransTween.enabled = false;
        m_audio.Stop();
        m_backgroundMgr.setTweenEnable(false);
        m_rewardMgr.pause();
    }

    void stageResume()
    {
        m_pause = false;
        m_cameraTransTween.enabled = true;
        m_audio.Play();
        m_backgroundMgr.setTweenEnable(true);
        m_rewardMgr.resume();
    }

    void OnEnemyContect(CollisionBehaviour collisionObj)
    {
        Enemy enemy = collisionObj.gameObject.GetComponent<Enemy>();
        // The recycle collider removes enemies that passed without a hit; the provider collider is
        // the player's attack.
        if(collisionObj.OtherObj.tag == "col_recycle")
        {
            EnemyManager.Instance.deleteEnemy(enemy);
        }
        else if (collisionObj.OtherObj.tag == "col_provider")
        {
            GameObject playerHead = collisionObj.OtherObj;
            // The attack object is deactivated so it registers no further contact while inactive.
            playerHead.SetActive(false);
            hitEnemy(enemy, collisionObj);
        }
    }

    /// <summary>
    /// Runs when the last scene's fade ends: it freezes everything, stores results in GameData and
    /// leaves for the reward flow.
    /// </summary>
    void OnBackgroundFadeOut()
    {
        stagePause();
        m_playerCtrl.Dead = true;
        m_playerCtrl.pauseAnime();
        EnemyManager.Instance.pause(true);
        DropItemManager.Instance.pause(true);

        GameData.m_rewardItem = m_rewardMgr.Items;
        // Slots 17 to 19 hold bird count, strike count and max combo, so the reward array needs at
        // least 20 entries.
        GameData.m_rewardItem[17] = m_rewardMgr.BirdNum;
        GameData.m_rewardItem[18] = m_rewardMgr.StrikeCount;
        GameData.m_rewardItem[19] = m_rewardMgr.MaxCombo;
        OnMenuClick(false);
    }

    void OnCoinContect(CollisionBehaviour collisionObj)
    {
        if (collisionObj.OtherObj.tag == "col_eat")
        {
            dropItemContectSetting(collisionObj);
            m_rewardMgr.addGold();

            FXManager.Instance.playCoinAudio();
        }
    }

    void OnPauseClick()
    {
        if (!m_stageStart || m_pause)
        {
            return;
        }
        stagePause();
        m_playerCtrl.Dead= true;
        m_playerCtrl.pauseAnime();
        EnemyManager.Instance.pause(true);
        DropItemManager.Instance.pause(true);
    }

    void OnResumeClick()
    {
        m_playerCtrl.Dead = false;
        m_playerCtrl.resumeAnime();
        EnemyManager.Instance.pause(false);
        DropItemManager.Instance.pause(false);
        stageResume();
    }

    void OnMenuClick(bool isPause)
    {
        // The check point's time serves as the distance flown for the achievement and the log.
        float flyTime = GameData.getTimeFromPosX(m_checkObj.position.x);
        m_achiSys.addValue(AchievementSys.Type.Distance, Mathf.FloorToInt(flyTime));

        PlayerData playerData = PlayerData.Instance;

        float coinRate = GameData.BirdStageCoinRate[GameData.m_birdStageSceneIndex];

        LogManager.OnceGameData oneGameData = new LogManager.OnceGameData();
        oneGameData.Time = flyTime;
        oneGameData.Score = 0;
        oneGameData.SuitIndex = playerData.CurSuit;
        oneGameData.VideoPress = 0;
        oneGameData.OnigiriUse = 0;
        oneGameData.StageMode = StageModeIndex;
        oneGameData.SuitLV = playerData.getCurSuitLevel();
        // Logged coins are scaled by the scene's rate and truncated: 200 coins at a rate of 1.5
        // log as 300.
        oneGameData.Coin = (int)(m_rewardMgr.Coin * coinRate);
        oneGameData.Items = GameData.m_gameItemFlag;

        LogManager.Instance.onceGame(oneGameData);

        m_ui.setHudEnable(false);
        // The return key is unhooked from this stage's UI before the flow changes.
        FlowManager.Instance.ReturnKeyPress = null;
        // true leads to the menu, false to the bird reward screen.
        if (isPause)
        {
            FlowManager.Instance.changeFlow(FlowManager.Flow.Menu);
        }
        else
        {
            FlowManager.Instance.changeFlow(FlowManager.Flow.BirdReward);
        }
    }

    void OnBackgroundChanged(float time)
    {
        m_backgroundPreChange = false;
        m_backgroundChange = false;
        // The background manager supplies the time from which the next scene's blocks are
        // scheduled.
        m_curStageMaxTime = time;
        m_sceneNum++;

        m_ui.unlock();
        m_ui.setComboEanble(true);

        m_rewardMgr.sceneChanged();

        // Each finished scene adds a bonus batch of BirdStageSceneCoin coins at the player.
        StartCoroutine(m_dropItemMgr.addCoinCoroutine(GameData.BirdStageSceneCoin, m_playerCtrl.Trans, OnCoinContect));
    }
}
