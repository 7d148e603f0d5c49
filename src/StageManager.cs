/*
 * Runs one play session of a scrolling rhythm stage: it loads stage and block data, spawns the
 * player, background and HUD, then drives the session frame by frame until death or quitting. Each
 * frame, checkStage schedules enemy blocks ahead of the moving check point while checkBackground
 * counts down to the next background swap, and the two share the pre-change flags so no new blocks
 * are scheduled during a swap. Collision callbacks registered with EnemyManager and
 * DropItemManager route hits, misses and pickups into the Reward manager, rush, chest and death
 * coroutines. The HUD's button events feed pause, resume, continue and menu handlers that pause or
 * resume the same camera tween, background, reward, enemy and drop-item systems.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StageManager : MonoBehaviour{

    /// <summary>
    /// Stage mode value written into every session log record by submitOnceGameLog.
    /// </summary>
    private const int StageModeIndex = 0;

    void Start()
    {
        // The block editor path gets an empty init, so m_init stays false and Update does nothing
        // in that mode.
        if (BlockEditorPage.Instance != null)
        {
            blockEditorInit();
        }
        else
        {
            init();
        }
    }

    void Update()
    {
        // Before init completes, or if init returned early on missing stage or index data, m_init
        // is false and nothing below runs; m_pause also freezes scheduling, background timing, HUD
        // and timers during hit-stop, pause and death.
        if (!m_init || m_pause) return;

        checkStage();
        checkBackground();
        updateHUD();
     
        // A negative rush timer means no rush is active; beginRush sets it positive and it counts
        // down here.
        if (m_rushTimer >= 0)
        {
            m_rushTimer -= Time.deltaTime;
            // The timer goes negative on the frame it expires, so endRush is started exactly once
            // per rush.
            if (m_rushTimer < 0)
            {
                endRush();
            }
            else
            {
                m_ui.setRushTime(Mathf.FloorToInt(m_rushTimer));
            }
        }

        // Counts down only while positive; OnEnemyContect checks it to decide between the
        // invincible effect and death.
        if (m_invincibleTimer > 0)
        {
            m_invincibleTimer -= Time.deltaTime;
        }
    }

    void OnApplicationPause(bool paused)
    {
        // On returning from an application pause, if play is not already paused and the HUD
        // exists, the HUD's pause-button handling runs.
        if (!paused && !m_pause  && m_ui != null)
        {
            m_ui.pausePress();
        }
    }
    
    public void init()
    {     
        // Game variables are reset before anything reads them, and only then is the invincible
        // item turned into a countdown.
        GameData.resetVariable();
        if (GameData.hasGameItemFlags(GameData.GameItem.Invincible))
            m_invincibleTimer = GameData.InvincibleTime;

        //init camera
        Camera mainCamera = Camera.main;
        GameData.setupCamera();
        mainCamera.transform.position = GameData.CameraPos;
        m_cameraTrans = mainCamera.transform;
        
        //init main role
        m_mainRoleGO = Instantiate(Resources.Load(GameData.MainRolePrefabPath[PlayerData.Instance.CurSuit])) as GameObject;
        m_playerCtrl = m_mainRoleGO.GetComponent<PlayerCtrl>();
        m_playerCtrl.init();
        m_playerCtrl.AttackDelayTime = GameData.AttackDelay;
        // The player is parented to the camera so it travels with the camera tween; this manager
        // is parented to the camera as well.
        m_mainRoleGO.transform.parent = mainCamera.gameObject.transform;
        base.gameObject.transform.parent = mainCamera.gameObject.transform;

        // OnAttack is an empty handler.
        m_playerCtrl.OnAttack +=OnAttack;

        //init background
        GameObject backgroundGO = Instantiate(Resources.Load(GameData.BackgroundPrefabPath)) as GameObject;
        Common.changGOParent(backgroundGO, mainCamera.gameObject, false, true);
        backgroundGO.transform.parent = null;
        m_backgroundMgr = backgroundGO.GetComponent<BackgroundMgr>();
        // BackgroundMgr calls OnBackgroundChanged when a swap finishes, which restarts block
        // scheduling.
        m_backgroundMgr.OnChanged +=OnBackgroundChanged;
 
        // Stage data is chosen by the current flow; if it or the index file is missing, init
        // returns here with m_init false, so Update never runs and the stage is never started.
        string dataPath = GameData.StageDataPath + FlowManager.Instance.m_curFlow;
        m_stageData = Resources.Load(dataPath) as StageData;
        if (m_stageData == null)
        {
            return;
        }

        m_indexFile = Resources.Load(GameData.IndexFilePath) as IndexFile;    
        
        if (m_indexFile == null)
        {
            return;
        }
      
        // Every block named in the index is loaded once and cached by name; Add throws on a
        // duplicate name, and a failed load is stored as null, which checkStage later reports and
        // treats as a stop.
        for (int i = 0; i < m_indexFile.lists.Count; i++)
        {
            var key = m_indexFile.lists[i].name;
            var blockData = Resources.Load(GameData.BlockDataPath + key) as BlockData;
            m_blockDataDict.Add(key, blockData);
        }

        m_enemyRootGO = GameObject.Find(GameData.m_enemyRootName);
        if (m_enemyRootGO == null)
        {
            m_enemyRootGO = new GameObject(GameData.m_enemyRootName);
        }
   
        m_cameraTransTween = mainCamera.GetComponent<TranslateTween>();
        if (m_cameraTransTween == null)
        {
            m_cameraTransTween = mainCamera.gameObject.AddComponent<TranslateTween>();
        }
        GameData.m_cameraTransTween = m_cameraTransTween;
        // The tween starts at the stage's base velocity but stays disabled until stageStart, so
        // the camera and player do not move during the opening wait.
        m_cameraTransTween.m_velocity.x = m_stageData.velocity;      
        m_cameraTransTween.enabled = false;

        m_audio = audio;
        if (m_audio!= null && m_stageData.music != null) 
        {
            m_audio.clip = m_stageData.music;
        }
        m_audio.enabled = GameData.m_musicEanble;
        
        m_suitEffect = SuitEffect.Instance;

        //init Hud
        GameObject hudGO = Instantiate(Resources.Load(GameData.InGameUIPath)) as GameObject;
        m_ui = hudGO.GetComponent<InGameUIPage>();
        m_ui.pageInit();
        m_ui.OnRetryClick += OnRetryClick;
        m_ui.OnPreRetry += OnPreRetry; 
        m_ui.OnPauseClick += OnPauseClick;
        m_ui.OnResumeClick += OnResumeClick;
        m_ui.OnMenuClick += OnMenuClick;
        m_ui.OnVideoRetry += OnVideoRetry;
        m_ui.OnVideoButtonClick += OnVideoButtonClick;

        // Attack buttons are wired straight to the player controller, bypassing this class.
        m_ui.OnHeadClick += m_playerCtrl.headAttack;
        m_ui.OnPunchClick += m_playerCtrl.punchAttack;
        m_ui.OnKickClick += m_playerCtrl.kickAttack;

        m_ui.setHudEnable(false);

        FlowManager.Instance.ReturnKeyPress = m_ui.returnKeyPress;
        // Double-money state changes switch the double effect and the drop-item manager's double
        // mode together.
        m_rewardMgr.OnDoubleStateChanged += doubleStateChanged;
        
        //Fade In
        Instantiate(Resources.Load(GameData.FadeInDataPath));

        GameData.m_checkPointTrans = m_checkObj;
        GameData.m_checkPos = m_checkObj.position;
        GameData.m_speed = m_stageData.velocity;
        // One beat in seconds; for example a bpm of 120 gives 60 / 120 = 0.5 s, the gap checkStage
        // inserts before each block that has enemies.
        GameData.m_partitionTime = 60f / GameData.m_bpm;

        EnemyManager.Instance.OnGoldBirdNotify += OnGoldBirdNotify; 
        EnemyManager.Instance.OnWarningNotify += OnWarningNotify; 

        m_achiSys = AchievementSys.Instance;
        
        // Set before the background init and the delayed start, so Update runs from the next frame
        // onward while the camera tween is still disabled.
        m_init = true;
        
        m_backgroundMgr.init();

        //Start
        Invoke("stageStart", GameData.InGameWaitTime);
    }

    public void blockEditorInit()
    {
    }

    /// <summary>
    /// Returns the track transform nearest in height to y, assuming m_trackObjs is ordered by
    /// ascending y; null when there are no tracks.
    /// </summary>
    public Transform getCloseTrack(float y)
    {
        if (m_trackObjs == null || m_trackObjs.Length == 0)
        {
            return null;
        }

        int i, count;
        int pos = m_trackObjs.Length;
        count = m_trackObjs.Length;
        // Finds the first track strictly above y; if none is above, pos stays at count.
        for (i = 0; i < count; i++)
        {
            if (y < m_trackObjs[i].position.y)
            {
                pos = i;
                break;
            }
        }

        // Below the lowest track the lowest is returned, above the highest the highest.
        if (pos == 0)
        {
            return m_trackObjs[pos];
        }
        if (pos == count)
        {
            return m_trackObjs[count - 1];
        }
        Transform posObj = m_trackObjs[pos];
        Transform preObj = m_trackObjs[pos - 1];
        // Between two tracks the nearer one wins, with an exact midpoint going to the lower one.
        // With tracks at y 0, 2 and 4 and y = 2.6, pos is the track at 4, preObj is at 2, ratio is
        // 0.3, so the track at 2 is returned.
        float ratio = Mathf.InverseLerp(preObj.position.y, posObj.position.y, y);
        if (ratio > 0.5)
        {
            return posObj;
        }
        else
        {
            return preObj;
        }
    }

    private void updateHUD()
    {
        m_ui.setCoin((int)m_rewardMgr.Coin);
        m_ui.setScore((int)m_rewardMgr.Score);
        m_ui.setCombo(m_rewardMgr.Combo);
    }

    private void doubleStateChanged(bool enable)
    {
        FXManager.Instance.setDoubleEffectEnable(enable);
        m_dropItemMgr.setDoubleEanble(enable);
    }

    /// <summary>
    /// Hit-stop after a strike: freezes camera, background, rewards and enemies but leaves the
    /// music running, unlike stagePause; strikeEffect undoes it after StrikeEffectTime.
    /// </summary>
    private void strikePause()
    {
        m_pause = true;
        m_cameraTransTween.enabled = false;
        m_backgroundMgr.setTweenEnable(false);
        m_rewardMgr.pause();
        EnemyManager.Instance.pause(true);
        FXManager.Instance.setStrikeEffectEnable(true);
    }

    private void strikeResume()
    {
        m_pause = false;
        m_cameraTransTween.enabled = true;
        m_backgroundMgr.setTweenEnable(true);
        m_rewardMgr.resume();
        EnemyManager.Instance.pause(false);
        FXManager.Instance.setStrikeEffectEnable(false);
    }

    /// <summary>
    /// Stops camera, music, background and rewards only; callers that need enemies and drop items
    /// frozen pause those managers themselves.
    /// </summary>
    private void stagePause()
    {
        m_pause = true;
        m_cameraTransTween.enabled = false;
        m_audio.Stop();
        m_backgroundMgr.setTweenEnable(false);
        m_rewardMgr.pause();
    }

    private void stageResume()
    {
        m_pause = false;
        m_cameraTransTween.enabled = true;
        m_audio.Play();
        m_backgroundMgr.setTweenEnable(true);
        m_rewardMgr.resume();
    }

    /// <summary>
    /// Swaps the player's "Alive" child for its "Failed" child and gives the failed pose the sprite
    /// of the current suit; mainRoleRebirth swaps them back.
    /// </summary>
    private void mainRoleToGround()
    {
        Common.setChildActive(m_mainRoleGO, "Failed", true);

        GameObject deadObj = Common.deepFindS(m_mainRoleGO, "Failed");

        SpriteEffect subRoleEffect = deadObj.GetComponentInChildren<SpriteEffect>();
        subRoleEffect.changeSprite(PlayerData.Instance.CurSuit);
        Common.setChildActive(m_mainRoleGO, "Alive", false);
    }

    private void mainRoleRebirth()
    {
        Common.setChildActive(m_mainRoleGO, "Failed", false);
        Common.setChildActive(m_mainRoleGO, "Alive", true);
    }
  
    /// <summary>
    /// Grayscale is optional on the camera; when the component is absent nothing happens.
    /// </summary>
    private void enableGrayscale(bool enable)
    {
        GrayscaleEffect ge = m_cameraTrans.gameObject.GetComponent<GrayscaleEffect>();
        if (ge!= null)
        {
            ge.enabled = enable;
        }
    }

    /// <summary>
    /// Calls to this method are compiled out unless the SELSATIA_DEBUG symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("SELSATIA_DEBUG")]
    private void updateRewardInfo() 
    {
        string message = string.Empty;
        message += "ChangeBack: " + m_backgroundPreChange + "\n";
        message += "HasEnemy: " + EnemyManager.Instance.HasEnemy + "\n";
        message += "BackgroundTimer: " + m_backgroundTimer + "\n";
        message += "FPS : " + GameData.culFPS(Time.deltaTime) + "\n";
        float meter = GameData.getTimeFromPosX(m_checkObj.position.x);
        message += Mathf.FloorToInt(meter);
    }
    
    /// <summary>
    /// Schedules at most one block per frame. m_curStageMaxTime is the end of the timeline already
    /// filled with blocks; a new block is chosen once the check point's time plus the look-ahead
    /// GenerateTime * m_speedRatio passes that end. Nothing is scheduled while a background change
    /// is pending.
    /// </summary>
    private void checkStage()
    {
        if (m_backgroundPreChange)
        {
            return;
        }
        if (m_curStageMaxTime < GameData.getTimeFromPosX(m_checkObj.position.x) + GameData.GenerateTime * GameData.m_speedRatio)
        {
            if (m_stageData.lists.Count <= 0)
            {
                return;
            }
            StageData.Node nodeData = m_stageData.lists[0];
            int count, i;
            // Takes the last stage node whose time is below the scheduled end, or the first node
            // if none is. With node times 0, 30 and 60 and a scheduled end of 45, the node at 30
            // supplies the difficulty range.
            for (i = 0, count = m_stageData.lists.Count; i < count; i++)
            {
                if (m_stageData.lists[i].time >= m_curStageMaxTime)
                {
                    break;
                }
                nodeData = m_stageData.lists[i];
            }
            
            bool hasLayerCondition = m_stageData.layers != null && m_stageData.layers.Length > 0;
            List<string> layers = new List<string>();
            if (hasLayerCondition)
            {
                layers = new List<string>(m_stageData.layers);
            }

            // Candidates must fall inside the node's minLv..maxLv difficulty range and, when the
            // stage lists layers, belong to one of them.
            List<IndexFile.BlockIndexData> result = m_indexFile.lists.FindAll(
                x => x.difficulty >= nodeData.minLv &&
                    x.difficulty <= nodeData.maxLv &&
                    (!hasLayerCondition || 
                     (hasLayerCondition && layers.Contains(x.layer) == true))
            );
        
            IndexFile.BlockIndexData blockIndex;
            BlockData blockData = null;
            // At most one warning block is taken per background. The first warning block drawn
            // sets the flag and is kept. After that, warning blocks are redrawn until a
            // non-warning block comes up, when the candidates hold one. The flag is cleared again
            // in checkBackground.
            bool onlyWarnings = result.TrueForAll(x => m_blockDataDict[x.name] == null || m_blockDataDict[x.name].m_warning);
            do
            {
                blockIndex = result[UnityEngine.Random.Range(0, result.Count)];
                blockData = m_blockDataDict[blockIndex.name];
                if (blockData == null)
                {
                    Debug.LogError("BlockData Load Failed " + GameData.BlockDataPath + blockIndex.name);
                    return;
                }
                if (blockData.m_warning && !m_hasDropWarningBlock)
                {
                    m_hasDropWarningBlock = true;
                    break;
                }
            } while(m_hasDropWarningBlock && blockData.m_warning && !onlyWarnings);
            // A block without enemies only advances the timeline by its length.
            if (blockData.m_enemyInfoList.Count == 0)
            {
                m_curStageMaxTime += blockData.m_totalTime;
                return;
            }

            // Blocks with enemies start one beat after the previous block's end; each enemy is
            // placed at that start plus its own offset, and the timeline then advances by the
            // block's full length.
            m_curStageMaxTime += GameData.m_partitionTime;
            bool hasWarning = false;
            foreach (BlockData.Node node in blockData.m_enemyInfoList)
            {
                float time = m_curStageMaxTime + node.time;
                
                BlockData.Node node1 = goldBirdCheck(node);
                bool useAppearSound = node1.enemyType == (int)EnemyManager.EnemyType.GoldBird;
                // Only the first enemy of a warning block plays the warning sound; hasWarning
                // stays true for the rest of the block.
                bool useWarningSound = blockData.m_warning && !hasWarning;
                if (useWarningSound)
                {
                    hasWarning = useWarningSound;
                }
                EnemyManager.Instance.addEnemy(node1,
                                                              time,
                                                              m_curBackgroundIndex,
                                                              OnEnemyContect,
                                                              useAppearSound,
                                                              useWarningSound);
            }
            m_curStageMaxTime += blockData.m_totalTime;
        }
    }

    /// <summary>
    /// Only Giraffe nodes are examined; any other node is returned unchanged. A Giraffe node has
    /// its drop flag set to Na and may be swapped for a copy turned into a GoldBird carrying a
    /// chest.
    /// </summary>
    private BlockData.Node goldBirdCheck(BlockData.Node node)
    {
        var dest = node;
        if(node.enemyType == (int)EnemyManager.EnemyType.Giraffe)
        {
            node.dropItemFlag = (int)DropItem.DropItemType.Na;
        }
        else
        {
            return dest;
        }

        // A gold bird needs no gold bird yet on this background, the background still inside its
        // first GoldBirdSceneTime seconds, no chest held, and a roll from Common.random with the
        // suit-scaled GoldBirdDropRate and 10000. Both flags are cleared when the background
        // changes.
        if (node.enemyType == (int)EnemyManager.EnemyType.Giraffe &&
            ! m_hasDropGoldBird &&
            m_backgroundTimer < GameData.GoldBirdSceneTime && 
            (!m_rewardMgr.HasChest) &&
            Common.random(Mathf.FloorToInt(GameData.GoldBirdDropRate * m_suitEffect.addGoldenBirdRate()) , 10000))
        {
            dest = new BlockData.Node(node);
            dest.enemyType = (int)EnemyManager.EnemyType.GoldBird;
            // Chest1 * 2^k gives Chest1, Chest2 or Chest3 for group 0, 1 or 2: the chest type IDs
            // that OnChestContect maps to levels 1 to 3.
            dest.dropItemFlag = (int)DropItem.DropItemType.Chest1 * (int)Mathf.Pow(2, Common.randomGroup(GameData.GoldBridChestRate));
            m_hasDropGoldBird = true;
        }
        return dest;
    }

    /// <summary>
    /// Runs after InGameWaitTime. The suit's speed bonus is added to the shared speed ratio before
    /// the first speed is set, so every later getStageSpeed includes it.
    /// </summary>
    private void stageStart()
    {
        m_stageStart = true;
        GameData.m_speedRatio += m_suitEffect.addSpeed();     
        setStageSpeed(GameData.getStageSpeed());
        m_cameraTransTween.enabled = true;
        m_backgroundMgr.setTweenEnable(true);
        FXManager.Instance.setLoadingEnable(false);
        FXManager.Instance.screenToBlack(false, 0.4f, 100);
        m_audio.Play();
        AdManager.Instance.showBannerAD();
        m_ui.setHudEnable(true);
    }

    /// <summary>
    /// chestLevel is 1 to 3 and indexes RushTime. Rush speed is the base speed times RushSpeedRatio
    /// times the current ratio.
    /// </summary>
    private void beginRush(int chestLevel)
    {
        IsRush = true;
        m_suitEffect.IsRush = true;

        setStageSpeed(GameData.m_speed * GameData.RushSpeedRatio * GameData.m_speedRatio);      
        // The countdown is shortened by the ease-out length so that the slowdown in
        // endRushCoroutine ends at the full rush time. With RushTime 10 and an offset of 2, the
        // timer runs 8 s and the ease lasts 2 s; the HUD starts at 10 - 1 = 9.
        m_rushTimer = GameData.RushTime[chestLevel - 1] - GameData.RushSpeedTimeEndOffset;
        m_ui.setRushTime(Mathf.FloorToInt(GameData.RushTime[chestLevel - 1]) - 1);
        FXManager.Instance.setRushEffectEnable(true);
        m_playerCtrl.setFeverEffectEnable(true);
        m_ui.setRushTimeEnable(true);
    }
   
    private void endRush()
    {   
        StartCoroutine(endRushCoroutine());
    }

    /// <summary>
    /// Eases the camera and track speed linearly from the rush speed back to the normal stage speed
    /// over RushSpeedTimeEndOffset seconds, then clears the rush flags and HUD.
    /// </summary>
    IEnumerator endRushCoroutine()
    {    
        FXManager.Instance.setRushEffectEnable(false);    
        float timeMax = GameData.RushSpeedTimeEndOffset;
        float timer = 0;
        float originCameraSpeed = m_cameraTransTween.m_velocity.x;
        float targetCameraSpeed = GameData.getStageSpeed();
        // While paused the timer does not advance and an extra frame is waited, so the ease picks
        // up where it stopped after a pause or hit-stop.
        while (timer < timeMax)
        {
            if (!m_pause)
            {
                timer += Time.deltaTime;
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
            float ratio = Mathf.InverseLerp(0, timeMax, timer);
            float cameraSpeed = Mathf.Lerp(originCameraSpeed, targetCameraSpeed, ratio);
            setStageSpeed(cameraSpeed);    
            yield return new WaitForEndOfFrame();
        }  
        
        setStageSpeed(GameData.getStageSpeed());     
        m_playerCtrl.setFeverEffectEnable(false);
        IsRush = false;
        m_suitEffect.IsRush = false;
        m_ui.setRushTimeEnable(false);
        CancelInvoke("updateRushTimeUI");
    }
   
    IEnumerator beginFever()
    {
        m_cameraTransTween.enabled = false;
        m_playerCtrl.pauseAnime();
        yield return null;
    }

    void endFever()
    {
        m_cameraTransTween.enabled = true;
        m_playerCtrl.resumeAnime();     
    }

    IEnumerator cameraZoom(float size)
    {
        const float EndRatio = 0.0001f;
        const float ZoomSpeedMin = 0.0001f;
        const float ZoomSpeedMax = 0.01f;
        float ratio = ZoomSpeedMax;   
        while (!Common.compareFloat(size, Camera.main.orthographicSize,  EndRatio))
        {
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, size, Mathf.Lerp(ratio, ZoomSpeedMin, ZoomSpeedMax));            
            yield return new WaitForEndOfFrame();
        }
    }
   
    /// <summary>
    /// Spawns 15 strike sprites at random offsets around the player, one every 0.03 s, then holds
    /// 0.5 s.
    /// </summary>
    IEnumerator deadHitEffect()
    {
        const int Hits = 15;
        int curHit = 0;
        while (curHit < Hits)
        {
            Vector3 pos = m_mainRoleGO.transform.position;
            pos.x += UnityEngine.Random.Range(-1f, 1f);
            pos.y += UnityEngine.Random.Range(-2f, 2f) + 3;
            pos = TransWorldPosToNGUI(pos);
            FXManager.Instance.addSpriteEffect(FXManager.SpriteEffectType.DeadStrike, pos);
            curHit++;
            yield return new WaitForSeconds(0.03f);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Started by name from hitMainRole so OnVideoButtonClick and OnPreRetry can stop it with
    /// StopCoroutine by name.
    /// </summary>
    IEnumerator continueCoroutine()
    {
        const float showDimTime = 0.3f;
        FXManager.Instance.screenToBlack(false, showDimTime, 100);
        yield return new WaitForSeconds(2.0f);  
        enableGrayscale(false);
        yield return StartCoroutine(m_ui.continueProc());
        // If play was resumed during the HUD's continue prompt, the coroutine ends here without
        // the fade to black and loading screen.
        if (!m_pause)
            yield break;
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(true, showDimTime, 100));
        FXManager.Instance.setLoadingEnable(true);
    }

    /// <summary>
    /// Death sequence: freezes everything, plays the hit effect and grey failed pose, then runs the
    /// continue prompt. If it is not stopped by name during the prompt, it logs the session and
    /// moves to the Reward flow.
    /// </summary>
    IEnumerator hitMainRole()
    {     
        m_ui.State = InGameUIPage.UIState.GameWait;
        
        AdManager.Instance.hideBannerAD();
        m_playerCtrl.Dead = true;
        stagePause();
        m_ui.pauseButtonEnable(false);
        EnemyManager.Instance.pause(true);
        DropItemManager.Instance.pause(true);
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(true, 0.3f, 0));
        yield return StartCoroutine(deadHitEffect());
        enableGrayscale(true);
        mainRoleToGround();   
        yield return StartCoroutine("continueCoroutine");
        submitOnceGameLog();  
        OnMenuClick(false);
    }

    /// <summary>
    /// Used instead of death while the invincibility timer is positive: freezes play, shows the
    /// charm effect for 2 seconds, then restores everything and calls EnemyManager.retry. The timer
    /// is not touched here, so it keeps protecting until it runs out.
    /// </summary>
    IEnumerator InvincibleEffect()
    {
        m_ui.State = InGameUIPage.UIState.GameWait;

        AdManager.Instance.hideBannerAD();
        m_playerCtrl.Dead = true;
        stagePause();
        m_ui.pauseButtonEnable(false);
        EnemyManager.Instance.pause(true);
        DropItemManager.Instance.pause(true);
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(true, 0.3f, 100));
        FXManager.Instance.setOmamoriEnable(true);
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Get_CoinX2);
        yield return new WaitForSeconds(2.0f);
        FXManager.Instance.setOmamoriEnable(false);
        m_playerCtrl.Dead = false;
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(false, 0.3f, 100));
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Continue_Confirm);
        DropItemManager.Instance.pause(false);
        EnemyManager.Instance.pause(false);
        EnemyManager.Instance.retry();
        AdManager.Instance.showBannerAD();
        m_ui.pauseButtonEnable(true);
        stageResume();
        m_ui.State = InGameUIPage.UIState.Normal;
    }

    IEnumerator strikeEffect()
    {     
        strikePause();
        yield return new WaitForSeconds(GameData.StrikeEffectTime);
        strikeResume();
    }

    private void hitEnemy(Enemy enemy, CollisionBehaviour collisionObj, bool strong = false)
    {
        // A hit is a strike when its time is within ExcellentTimeDiff of the enemy's hit time, or
        // always during rush. With a hit time of 10.0, a check point time of 10.08 and a window of
        // 0.1, the difference 0.08 makes it a strike.
        bool strike = Mathf.Abs(enemy.HitTime - GameData.getTimeFromPosX(m_checkObj.position.x)) <= GameData.ExcellentTimeDiff || IsRush;
        int score = (int)m_rewardMgr.hitEnemy(strike, enemy.Type);
    
        bool hasOmamori = GameData.hasGameItemFlags(GameData.GameItem.Gloves);
        enemy.hit(strike, hasOmamori);
        int dropCoinCount = 0;
        FXManager fx = FXManager.Instance;
        if (strike)
        {
            Vector3 pos = TransWorldPosToNGUI(collisionObj.OtherCollider2D.transform.position);
            fx.addSpriteEffect(FXManager.SpriteEffectType.Excellent, pos);
            fx.addSpriteEffect(FXManager.SpriteEffectType.Number, pos + GameData.HitScorePos * 100.0f, score);
            
            // Strikes drop 5 coins from Giraffe or GoldBird and 3 from others; normal hits drop 3
            // from those two types and none from others.
            if (enemy.Type == EnemyManager.EnemyType.Giraffe || enemy.Type == EnemyManager.EnemyType.GoldBird)
            {
                dropCoinCount = 5;
            }
            else
            {
                dropCoinCount = 3;
            }
            // A strike strips every armor part and extends the combo; a normal hit clears the
            // combo and strips armor only with the Gloves item on enemies other than Giraffe and
            // GoldBird.
            dropAllArmor(enemy);
            int newCombo = m_rewardMgr.addCombo(1);
            if (newCombo != 0)
                m_ui.showComboScore(newCombo);

            m_achiSys.addValue(AchievementSys.Type.Strike, 1);
        }
        else
        {       
            Vector3 pos = TransWorldPosToNGUI(collisionObj.OtherCollider2D.transform.position);
            fx.addSpriteEffect(FXManager.SpriteEffectType.Number, pos + GameData.HitScorePos * 100.0f, score);
            fx.addSpriteEffect(FXManager.SpriteEffectType.Hit, pos);

            if (enemy.Type == EnemyManager.EnemyType.Giraffe || enemy.Type == EnemyManager.EnemyType.GoldBird)
            {
                dropCoinCount = 3;
            }
            else if (hasOmamori)
                dropAllArmor(enemy);
            
            m_achiSys.addValue(AchievementSys.Type.Hit, 1);
            m_rewardMgr.clearCombo();
        }

        m_dropItemMgr.addCoin(dropCoinCount, enemy.gameObject.transform.position, OnCoinContect, strong);

        // Bird and GoldBird count toward the bird achievement; every other type counts toward the
        // giraffe one.
        if (enemy.Type == EnemyManager.EnemyType.Bird || enemy.Type == EnemyManager.EnemyType.GoldBird)
        {
            m_achiSys.addValue(AchievementSys.Type.Bird, 1);
        }
        else
        {
            m_achiSys.addValue(AchievementSys.Type.Giraffe, 1);
        }

        // m_dropItemFlag is a bit mask, and each set bit spawns its own drop. The three chest
        // checks are skipped while a chest is already held.
        if ((enemy.m_dropItemFlag & DropItem.DropItemType.MoneyPackage) != DropItem.DropItemType.Na)
        {
            m_dropItemMgr.addCoin(UnityEngine.Random.Range((int)GameData.MoneyPackageRange.x, (int)GameData.MoneyPackageRange.y), enemy.gameObject.transform.position, OnCoinContect);
        }

        if ((enemy.m_dropItemFlag & DropItem.DropItemType.DoubleMoney) != DropItem.DropItemType.Na)
        {
            m_dropItemMgr.addDouble(enemy.gameObject.transform.position, OnDoubleContect);
        }

        if ((enemy.m_dropItemFlag & DropItem.DropItemType.Rush) != DropItem.DropItemType.Na)
        {
            m_dropItemMgr.addWing(enemy.gameObject.transform.position, OnWingContect);
        }

        if ((enemy.m_dropItemFlag & DropItem.DropItemType.Fever) != DropItem.DropItemType.Na)
        {
            m_dropItemMgr.addJewel(enemy.gameObject.transform.position, OnJewelContect);
        }

        if ((enemy.m_dropItemFlag & DropItem.DropItemType.Chest1) != DropItem.DropItemType.Na && !m_rewardMgr.HasChest)
        {
            m_dropItemMgr.addChest1(enemy.gameObject.transform.position, OnChestContect, strong);
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Chest_Apper);
        }

        if ((enemy.m_dropItemFlag & DropItem.DropItemType.Chest2) != DropItem.DropItemType.Na && !m_rewardMgr.HasChest)
        {
            m_dropItemMgr.addChest2(enemy.gameObject.transform.position, OnChestContect);
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Chest_Apper);
        }

        if ((enemy.m_dropItemFlag & DropItem.DropItemType.Chest3) != DropItem.DropItemType.Na && !m_rewardMgr.HasChest)
        {
            m_dropItemMgr.addChest3(enemy.gameObject.transform.position, OnChestContect);
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Chest_Apper);
        }

        // Hit-stop starts last, after all rewards and drops for this hit have been issued.
        if (strike)
        {
            StartCoroutine(strikeEffect());
        }
    }

    private void knockBackEnemy(Enemy enemy)
    {
        StartCoroutine(enemy.knockBack());
    }
    
    /// <summary>
    /// Two-phase swap. When the current background's time runs out, the next index is picked and
    /// m_backgroundPreChange stops block scheduling; once no enemies remain and the player is
    /// alive, the change starts and m_backgroundChange blocks this method until OnBackgroundChanged
    /// clears both flags.
    /// </summary>
    private void checkBackground()
    {
        if (m_backgroundChange)
        {                
            return;
        }
        if (m_backgroundPreChange)
        {
            if (!EnemyManager.Instance.HasEnemy && !m_playerCtrl.Dead)
            {
                m_backgroundChange = true;
                m_backgroundMgr.changeBackground(m_curBackgroundIndex, m_rewardMgr.HasChest);
                if (m_rewardMgr.HasChest)
                {
                    // A held chest is opened during the change, with the stage speed scaled by
                    // -100 passed along to the HUD.
                    StartCoroutine(m_ui.openChestProc(m_rewardMgr.openChest(), GameData.getStageSpeed() * -100.0f));
                }

                m_ui.setComboEanble(false);
            }
        }
        else
        {
            m_backgroundTimer += Time.deltaTime;         
            if (m_backgroundTimer >= m_stageData.backgroundData[m_curBackgroundIndex].time)
            {
                m_curBackgroundIndex = m_stageData.randomBackground(m_curBackgroundIndex);
                m_backgroundPreChange = true;
                m_backgroundTimer = 0;
                // Per-background limits on gold birds and warning blocks reset here.
                m_hasDropGoldBird = false;
                m_hasDropWarningBlock = false;
            }
        }
    }

    /// <summary>
    /// Camera speed and track 0 speed are always set together so the player and the track scroll in
    /// step.
    /// </summary>
    private void setStageSpeed(float speed)
    {
        m_cameraTransTween.m_velocity.x = speed;
        m_backgroundMgr.setTrackSpeed(0, speed);
    }

    private void submitOnceGameLog()
    { 
        PlayerData playerData = PlayerData.Instance;
        float score = m_rewardMgr.Score;
        // Coin and armor values are the base scores times the suit bonuses, rounded. With
        // CoinScore 10, a coin bonus of 1.2 and an all-score bonus of 1.0, each coin is worth 12.
        GameData.m_coinScore = Mathf.RoundToInt(GameData.CoinScore * m_suitEffect.coinBouns() * m_suitEffect.allScoreBouns());
        GameData.m_armorScore = Mathf.RoundToInt(GameData.ArmorScore * m_suitEffect.armorBouns() * m_suitEffect.allScoreBouns());
        score += m_rewardMgr.Coin * GameData.m_coinScore;
        // Adds the counts of 15 consecutive armor items starting at Scene1_head, each worth
        // m_armorScore.
        for (int i = 0; i < 15; i++)
        {
            int num = (int)m_rewardMgr.Items[(int)GameData.Item.Scene1_head + i];
            score += num * GameData.m_armorScore;
        }
        // The leaderboard is updated only when this total beats the stored player score.
        if (playerData.Score < score)
        {
            LeaderboardMgr.Instance.updateScore((int)score);
        }

        GameData.m_rewardItem = m_rewardMgr.Items;
        float meter = GameData.getTimeFromPosX(m_checkObj.position.x);

        LogManager.OnceGameData data = new LogManager.OnceGameData();
        data.Time = meter;
        data.Score = (int)score;
        data.SuitIndex = playerData.CurSuit;
        data.VideoPress = m_videoPress;
        data.OnigiriUse = m_onigiriUse;
        data.StageMode = StageModeIndex;
        data.SuitLV = playerData.getCurSuitLevel();
        data.Coin = (int)m_rewardMgr.Coin;
        data.Items = GameData.m_gameItemFlag;
        LogManager.Instance.onceGame(data);    
    }
    
    private void dropAllArmor(Enemy enemy)
    {
        hitAndDettachArmor(enemy, DropItem.DropItemType.HeadArmor, "head");
        hitAndDettachArmor(enemy, DropItem.DropItemType.BodyArmor, "body");
        hitAndDettachArmor(enemy, DropItem.DropItemType.LegArmor, "leg");
    }
    
    /// <summary>
    /// If the enemy still carries the armor bit, clears it so that part can't drop twice, detaches
    /// the part and returns true; otherwise returns false. With the matching double-armor bonus, a
    /// second copy with the same sprite index is spawned at the part's position.
    /// </summary>
    private bool hitAndDettachArmor(Enemy enemy, DropItem.DropItemType itemType, string armorObjName)
    {
        if ((enemy.m_dropItemFlag & itemType) != DropItem.DropItemType.Na)
        {
            GameObject dropPart = Common.deepFind(enemy.gameObject, armorObjName);
            enemy.m_dropItemFlag &= ~itemType;
            
            m_dropItemMgr.detachArmor(dropPart, OnArmorContect);
            // && binds tighter than ||, so each bonus flag pairs only with its own armor type.
            if (m_rewardMgr.DoubleArmorUpEnable && itemType == DropItem.DropItemType.HeadArmor ||
               
                m_rewardMgr.DoubleArmorMiddleEnable && itemType == DropItem.DropItemType.BodyArmor ||
            
                m_rewardMgr.DoubleArmorDownEnable && itemType == DropItem.DropItemType.LegArmor)
            {              
                int index = dropPart.GetComponent<Armor>().CurSpriteIndex;
                GameObject armorItem = m_dropItemMgr.addArmor(itemType, index);
                armorItem.transform.position = dropPart.transform.position;
                m_dropItemMgr.detachArmor(armorItem, OnArmorContect);
            }
           
            return true;
        }
      
        return false;
    }

    /// <summary>
    /// Converts a world position to screen pixels, then to the centre-based coordinates that
    /// FXManager sprites use.
    /// </summary>
    private Vector3 TransWorldPosToNGUI(Vector3 pos)
    {
        pos = Camera.main.WorldToScreenPoint(pos);
        return FXManager.TransToScreenCenter(pos);
    }

    /// <summary>
    /// Dispatches on the tag of what the enemy touched: the recycle line, an attack collider, or
    /// the miss line.
    /// </summary>
    void OnEnemyContect(CollisionBehaviour collisionObj)
    {
        bool hitByArmor = false;
        Enemy enemy = collisionObj.gameObject.GetComponent<Enemy>();
        if (collisionObj.OtherObj.tag == "col_recycle")
        {
            // With the Net item a gold bird reaching the recycle line is collected as a strong
            // hit, and its collider is turned off so it is handled once.
            if (enemy.Type == EnemyManager.EnemyType.GoldBird && GameData.hasGameItemFlags(GameData.GameItem.Net))
            {
                hitEnemy(enemy, collisionObj , true);
                collisionObj.gameObject.collider2D.enabled = false;
            }
            else
            {
                EnemyManager.Instance.deleteEnemy(enemy);
            }
        }
        else if (collisionObj.OtherObj.tag == "col_provider")
        {
            GameObject player = collisionObj.OtherObj;
            // The attack collider is deactivated on first contact so one attack hits only one
            // enemy.
            player.SetActive(false);
            if (player.name.Contains("head"))
            {
                hitByArmor = hitAndDettachArmor(enemy, DropItem.DropItemType.HeadArmor, "head");
            }
            else if (player.name.Contains("punch"))
            {
                hitByArmor = hitAndDettachArmor(enemy, DropItem.DropItemType.BodyArmor, "body");
            }
            else if (player.name.Contains("leg"))
            {
                hitByArmor = hitAndDettachArmor(enemy, DropItem.DropItemType.LegArmor, "leg");
            }
            
            // Armor on the attacked part absorbs the hit: the part drops and the enemy is knocked
            // back without damage.
            if (hitByArmor)
            {
                Vector3 pos = TransWorldPosToNGUI(player.transform.position);
                FXManager.Instance.addSpriteEffect(FXManager.SpriteEffectType.HitArmor, pos);
                knockBackEnemy(enemy);
            }
            else
            {
                if (IsRush)
                {   
                    // Rush strips all armor first; the dropAllArmor inside hitEnemy then finds the
                    // bits already cleared and drops nothing more.
                    dropAllArmor(enemy);
                }
                hitEnemy(enemy, collisionObj);
            }
        }
        else if (collisionObj.OtherObj.tag == "col_miss")
        {
            // Only Giraffes matter at the miss line. During rush they count as hits; otherwise,
            // while the player is alive, the combo is lost, the enemy is flipped and disabled, and
            // either invincibility or death follows.
            if (IsRush && enemy.Type == EnemyManager.EnemyType.Giraffe)
            {
                dropAllArmor(enemy);
                hitEnemy(enemy, collisionObj);
                collisionObj.gameObject.collider2D.enabled = false;
            }
            else if (enemy.Type == EnemyManager.EnemyType.Giraffe && !m_playerCtrl.Dead)
            {
                updateHUD();
                m_rewardMgr.clearCombo();
                m_ui.setComboEanble(false);
                collisionObj.gameObject.transform.eulerAngles = new Vector3(0, 180, 0); 
                collisionObj.gameObject.collider2D.enabled = false;
                if (m_invincibleTimer > 0.0f)
                {
                    StartCoroutine("InvincibleEffect");   
                }
                else
                {
                    StartCoroutine("hitMainRole");   
                } 
            }
        }
    }

    void OnCoinContect(CollisionBehaviour collisionObj)
    {
        // Every pickup handler reacts only to the "col_eat" collector.
        if (collisionObj.OtherObj.tag == "col_eat")
        {     
            dropItemContectSetting(collisionObj);
            m_rewardMgr.addGold(); 
            FXManager.Instance.playCoinAudio();
        }
    }

    void OnDoubleContect(CollisionBehaviour collisionObj)
    {
        if (collisionObj.OtherObj.tag == "col_eat")
        {
            dropItemContectSetting(collisionObj);
            m_rewardMgr.addDouble(1);
            FXManager.Instance.playCoinAudio();
        }
    }
    
    void OnArmorContect(CollisionBehaviour collisionObj)
    {
        if (collisionObj.OtherObj.tag == "col_eat")
        {
            dropItemContectSetting(collisionObj);
            m_rewardMgr.getArmor(collisionObj.gameObject);
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Armor_Apper);
        }
    }
  
    void OnWingContect(CollisionBehaviour collisionObj)
    {
        if (collisionObj.OtherObj.tag == "col_eat")
        {
            dropItemContectSetting(collisionObj);
            // A wing always starts a level-1 rush.
            beginRush(1);
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Item_Get);
        }
    }
    
    void OnJewelContect(CollisionBehaviour collisionObj)
    {
        if (collisionObj.OtherObj.tag == "col_eat")
        {
            dropItemContectSetting(collisionObj);
            m_rewardMgr.addJewel();
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Item_Get);        
        }
    }
    
    void OnChestContect(CollisionBehaviour collisionObj)
    {
        if (collisionObj.OtherObj.tag == "col_eat")
        {
            dropItemContectSetting(collisionObj);   
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Item_Get);
            int level = 1;  // default 
            // Maps the chest's type ID to level 1 to 3; unknown IDs keep level 1.
            if (collisionObj.TypeID == (int)DropItem.DropItemType.Chest1)
            {
                level = 1;
            }
            else if (collisionObj.TypeID == (int)DropItem.DropItemType.Chest2)
            {
                level = 2;
            }
            else if (collisionObj.TypeID == (int)DropItem.DropItemType.Chest3)
            {
                level = 3;
            }
       
            m_rewardMgr.addChest(level);
            
            m_ui.showLocks();
        }
    }
    
    /// <summary>
    /// Disables the item and its collider so it cannot be collected twice, then sends it flying to
    /// the collector.
    /// </summary>
    void dropItemContectSetting(CollisionBehaviour collisionObj)
    {
        DropItem item = collisionObj.gameObject.GetComponent<DropItem>();
        item.enabled = false;
        item.collider2D.enabled = false;
        item.beginToTarget(collisionObj.OtherObj.transform);
    }
    
    /// <summary>
    /// Called by BackgroundMgr when a swap finishes; time is where the new background's timeline
    /// starts, so scheduling resumes from there.
    /// </summary>
    void OnBackgroundChanged(float time)
    {
        m_backgroundPreChange = false;
        m_backgroundChange = false;
        m_curStageMaxTime = time;

        // m_sceneNum starts at 1, so with AccelerateScenes 3 the speed ratio rises when it reaches
        // 3, 6, 9 and so on; the HUD is given the previous scene number.
        ++m_sceneNum;
        if (m_sceneNum % GameData.AccelerateScenes == 0)
        {
            GameData.m_speedRatio += GameData.AccelerateRatio;
            setStageSpeed(GameData.getStageSpeed());
        }

        StartCoroutine(m_ui.showSceneMessage(m_sceneNum - 1, m_sceneNum % GameData.AccelerateScenes == 0));

        if (m_rewardMgr.HasChestItem)
        {
            // The chest item is a drop-type bit mask, and only the first matching bonus in this
            // order is applied.
            DropItem.DropItemType type = (DropItem.DropItemType)m_rewardMgr.ChestItem;
            if ((type & DropItem.DropItemType.MoneyPackage) != DropItem.DropItemType.Na)
            {
                m_rewardMgr.addChestMoneyPackage();
                
                int level = m_rewardMgr.ChestLevel;
                int count = (int)(GameData.ChestMoneyPackage[level - 1]);

                StartCoroutine( m_dropItemMgr.addCoinCoroutine(count, m_playerCtrl.Trans, OnCoinContect) );
            }
            else if ((type & DropItem.DropItemType.DoubleMoney) != DropItem.DropItemType.Na)
            {
                m_rewardMgr.addDouble(m_rewardMgr.ChestLevel);
            }
            else if ((type & DropItem.DropItemType.DoubleArmorUp) != DropItem.DropItemType.Na)
            {
                m_rewardMgr.addDoubleArmorUp();
            }
            else if ((type & DropItem.DropItemType.DoubleArmorMiddle) != DropItem.DropItemType.Na)
            {
                m_rewardMgr.addDoubleArmorMiddle();
            }
            else if ((type & DropItem.DropItemType.DoubleArmorDown) != DropItem.DropItemType.Na)
            {
                m_rewardMgr.addDoubleArmorDown();
            }
            else if ((type & DropItem.DropItemType.Rush) != DropItem.DropItemType.Na)
            {   
                beginRush(m_rewardMgr.ChestLevel);
                m_rewardMgr.addRush();
            }
            m_achiSys.addValue(AchievementSys.Type.Chest, 1);
        }
    
        m_ui.unlock();
        m_ui.setComboEanble(true);      
        m_rewardMgr.sceneChanged();
    }

    /// <summary>
    /// Continue after a video: revives, removes grayscale, fades the screen back and resumes every
    /// system; m_videoPress is logged at session end.
    /// </summary>
    private void OnVideoRetry()
    {
        GameData.m_continueTimes++;
        m_playerCtrl.Dead = false;
   
        m_rewardMgr.continuePress();
        stageResume();
        enableGrayscale(false);
        mainRoleRebirth();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Continue_Confirm);
        FXManager.Instance.screenToValue(false, 0.5f, 0.3f, 100);
        DropItemManager.Instance.pause(false);
        EnemyManager.Instance.pause(false);
        EnemyManager.Instance.retry();
        AdManager.Instance.showBannerAD();
        m_videoPress++;
    }

    /// <summary>
    /// Stops the death sequence by name so it does not move on to the results while the video
    /// plays.
    /// </summary>
    private void OnVideoButtonClick()
    {
        StopCoroutine("continueCoroutine");
        StopCoroutine("hitMainRole");
    }

    /// <summary>
    /// Stops the death sequence and restores the alive pose, with animation paused, before the item
    /// continue in OnRetryClick.
    /// </summary>
    private void OnPreRetry()
    {
        StopCoroutine("continueCoroutine");
        StopCoroutine("hitMainRole");
        mainRoleRebirth();
        m_playerCtrl.pauseAnime();
    }

    /// <summary>
    /// Item continue: like OnVideoRetry but without the rebirth or fade, which OnPreRetry handles;
    /// counted in m_onigiriUse.
    /// </summary>
    private void OnRetryClick()
    {
        GameData.m_continueTimes++;
        m_playerCtrl.Dead = false;

        m_rewardMgr.continuePress();      
        stageResume();
        enableGrayscale(false);
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Continue_Confirm);
        DropItemManager.Instance.pause(false);
        EnemyManager.Instance.pause(false);
        EnemyManager.Instance.retry();
        AdManager.Instance.showBannerAD();
        m_onigiriUse++;
    }

    private void OnPauseClick()
    {
        // Ignored before the stage has started or while already paused; Dead is set so the player
        // ignores input while paused.
        if (!m_stageStart || m_pause)
        {
            return;
        }      
        stagePause();
        m_playerCtrl.Dead = true;
        m_playerCtrl.pauseAnime();
        EnemyManager.Instance.pause(true);
        DropItemManager.Instance.pause(true);      
    }

    private void OnResumeClick()
    {
        m_playerCtrl.Dead = false;
        m_playerCtrl.resumeAnime();
        EnemyManager.Instance.pause(false);
        DropItemManager.Instance.pause(false);
        stageResume();
    }

    /// <summary>
    /// isPause is true when quitting from the pause menu, which fades to the Menu flow; false comes
    /// from the end of the death sequence and goes to Reward. Distance travelled is recorded first.
    /// </summary>
    private void OnMenuClick(bool isPause)
    {
        float m = GameData.getTimeFromPosX(m_checkObj.position.x);
        m_achiSys.addValue(AchievementSys.Type.Distance, Mathf.FloorToInt(m));
        enableGrayscale(false);
        FlowManager.Instance.ReturnKeyPress = null;   
        m_ui.setHudEnable(false);
        m_ui.destroy();
        if (isPause)
        {
            FXManager.Instance.screenToBlack(true, 1, 100);
            FXManager.Instance.setLoadingEnable(true);
            FlowManager.Instance.changeFlow(FlowManager.Flow.Menu);
        }
        else
            FlowManager.Instance.changeFlow(FlowManager.Flow.Reward);
    }

    private void OnAttack()
    {
    }

    private void OnGoldBirdNotify()
    {
        m_ui.showNotifyBirdIcon();
    }

    private void OnWarningNotify()
    {
        m_ui.showWarningIcon();
    }

    /// <summary>
    /// Track positions searched by getCloseTrack, expected in ascending y order.
    /// </summary>
    public Transform[] m_trackObjs;
    /// <summary>
    /// Check point whose x position is converted into timeline time for scheduling, hit timing,
    /// distance and logs.
    /// </summary>
    public Transform m_checkObj;
    public DropItemManager m_dropItemMgr;
    public Reward m_rewardMgr;

    private StageData m_stageData;
    private Transform m_cameraTrans;
    private GameObject m_mainRoleGO;
    private GameObject m_enemyRootGO;
    private IndexFile m_indexFile;
    private InGameUIPage m_ui;
    private TranslateTween m_cameraTransTween;
    private PlayerCtrl m_playerCtrl;
    private BackgroundMgr m_backgroundMgr;
    private SuitEffect m_suitEffect;
    private AchievementSys m_achiSys;
    private Vector3 m_oldLocalPos;
    private bool m_init = false;
    private bool m_backgroundPreChange = false;
    private bool m_backgroundChange = false;
    private bool m_pause = false;
    /// <summary>
    /// End of the timeline already filled with blocks, in the same units as getTimeFromPosX.
    /// </summary>
    private float m_curStageMaxTime = 0;
    private float m_backgroundTimer = 0;
    private float m_invincibleTimer;
    private int m_curBackgroundIndex = 0;
    /// <summary>
    /// Starts at 1; OnBackgroundChanged increments it on each completed swap.
    /// </summary>
    private int m_sceneNum = 1;
    AudioSource m_audio;
    Dictionary<string, BlockData> m_blockDataDict = new Dictionary<string, BlockData>();
    bool m_hasDropGoldBird = false;
    bool m_hasDropWarningBlock = false;
    /// <summary>
    /// Rush countdown in seconds; -1 while no rush is active.
    /// </summary>
    float m_rushTimer = -1;
    bool m_stageStart = false;

    int m_videoPress = 0;
    int m_onigiriUse = 0;

    /// <summary>
    /// True from beginRush until the ease-out in endRushCoroutine finishes; it makes every hit a
    /// strike and strips armor on contact.
    /// </summary>
    public bool IsRush
    {
        get;
        set;
    }
}
