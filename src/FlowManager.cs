/*
 * Runs the app's top-level screens as a state machine. Init registers an optional start and end
 * coroutine per Flow and enters the initial flow; changeFlow runs the current flow's end coroutine
 * to completion, then switches m_curFlow and runs the new start. Most starts load a scene
 * asynchronously, instantiate a prefab from Resources and wait on its init coroutine. Ends fade to
 * black, release FX memory, reset the main camera or hide banner ads. The object persists across
 * scene loads and routes the Escape key to ReturnKeyPress, quitting the app when nothing is
 * subscribed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlowManager : MonoSingleton<FlowManager>
{
    /// <summary>
    /// Back-key handler of the current screen; when null, Escape quits the application.
    /// </summary>
    public System.Action ReturnKeyPress;
    /// <summary>
    /// 所有状态枚举
    /// </summary>
    public enum Flow
    {
        Starting,
        Menu,
        Game, // In InGame
        BlockEditor,
        Tutorial,
        BirdRush,
        Reward,
        BirdReward,
    }

    /// <summary>
    /// 初始化状态枚举
    /// </summary>
    public Flow m_curFlow = Flow.Starting;

    /// <summary>
    /// Debounce flag for Escape; set on press and cleared 0.5 s later.
    /// </summary>
    private bool m_returnPress;

    //  状态管理相关函数的实现
    /// <summary>
    /// 进入、退出状态时的处理模块，一一对应，使用IEnumerator来实现
    /// </summary>
    private delegate IEnumerator StateEnd();
    private delegate IEnumerator StateStart();

    /// <summary>
    /// 存储状态扭转时的函数
    /// </summary>
    private Dictionary<Flow, StateStart> m_stateStartDict = new Dictionary<Flow, StateStart>();
    private Dictionary<Flow, StateEnd> m_stateEndDict = new Dictionary<Flow, StateEnd>();

    /// <summary>
    /// A second copy destroys its own GameObject, so only the first instance survives scene loads.
    /// </summary>
    public override void Awake()
    {
        //起始场景不要被销毁
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }
    }

    void FixedUpdate()
    {
        // GetKey reports a held key every fixed step, so without the flag one press would fire the
        // handler repeatedly.
        if (Input.GetKey(KeyCode.Escape) && !m_returnPress)
        {
            m_returnPress = true;
            // Invoke looks the method up by name; renaming reactiveReturnPress would leave Escape
            // blocked for good.
            Invoke("reactiveReturnPress", 0.5f);
            if (ReturnKeyPress == null)
            {
                Application.Quit();
            }
            else
            {
                ReturnKeyPress();
            }
        }
    }

    void OnApplicationPause(bool paused)
    {

    }

    //初始化自身，并注册初始状态的处理函数
    public override void Init()
    {
        // Also sets how often FixedUpdate, and so the Escape poll, runs.
        Time.fixedDeltaTime = GameData.FrameTime;
        Application.targetFrameRate = GameData.TargetFrameRate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Defaults to 1, so music and sound are on when no preference is saved.
        GameData.m_musicEanble = PlayerPrefs.GetInt(GameData.MusicKey, 1) == 1;
        GameData.m_soundEnable = PlayerPrefs.GetInt(GameData.SoundKey, 1) == 1;
        // Dictionary.Add throws on a duplicate key, so Init must run only once.
        m_stateStartDict.Add(Flow.Starting, Starting_Start);
        m_stateStartDict.Add(Flow.Menu, Menu_Start);
        m_stateStartDict.Add(Flow.Game, Game_Start);
        m_stateStartDict.Add(Flow.BirdRush, BirdRush_Start);
        m_stateStartDict.Add(Flow.Tutorial, Tutorial_Start);
        m_stateStartDict.Add(Flow.Reward, Reward_Start);
        m_stateStartDict.Add(Flow.BirdReward, BirdReward_Start);

        m_stateEndDict.Add(Flow.Menu, Menu_End);
        m_stateEndDict.Add(Flow.Tutorial, Tutorial_End);
        m_stateEndDict.Add(Flow.Game, Game_End);
        m_stateEndDict.Add(Flow.BirdRush, BirdRush_End);
        m_stateEndDict.Add(Flow.Reward, Reward_End);
        // BirdReward shares Reward_End because both flows instantiate the same reward prefab.
        m_stateEndDict.Add(Flow.BirdReward, Reward_End);

        AchievementSys.Instance.init(); //初始化成就系统
        PlayerData.Instance.load();
        GameData.Init();
        AchievementSys.Instance.loadItemName();
        //进入初始状态
        StartCoroutine(flowStart(m_curFlow));
    }

    /// <summary>
    /// Returns at once; m_curFlow keeps the old flow until its end coroutine finishes.
    /// </summary>
    public void changeFlow(Flow flow)
    {
        StartCoroutine(changeFlowCoroutine(flow));
    }



    //重新激活返回键
    private void reactiveReturnPress()
    {
        m_returnPress = false;
    }

    private IEnumerator changeFlowCoroutine(Flow flow)
    {
        yield return StartCoroutine(flowEnd(m_curFlow));

        m_curFlow = flow;

        yield return StartCoroutine(flowStart(m_curFlow));
    }

    //在状态扭转的过程中需要随状态执行的功能
    private IEnumerator flowStart(Flow flow)
    {
        // Flows without an entry are skipped, e.g. Starting has no end and BlockEditor has
        // neither.
        if (m_stateStartDict.ContainsKey(flow))
        {
            yield return StartCoroutine(m_stateStartDict[flow]());
        }
    }

    private IEnumerator flowEnd(Flow state)
    {
        if (m_stateEndDict.ContainsKey(state))
        {
            yield return StartCoroutine(m_stateEndDict[state]());
        }
    }
    #region Starting状态所需处理的功能在此实现，须实现进入与退出状态所需完成的功能

    private IEnumerator Starting_Start()
    {
        // Loads no scene; the starting page is created in whatever scene is open.
        Instantiate(Resources.Load(GameData.StartingPagePrefabPath));
        yield return null;
    }

    #endregion

    #region Menu状态所需处理的功能在此实现，须实现进入与退出状态所需完成的功能

    private IEnumerator Menu_Start()
    {
        // Waiting on the async load ensures the camera setup and page creation happen in the new
        // scene.
        AsyncOperation async = Application.LoadLevelAsync("Menu");
        yield return async;
        GameData.setupCamera();
        GameObject go = Instantiate(Resources.Load(GameData.MenuPagePrefabPath)) as GameObject;
        PrestartMainPage menu = go.GetComponentInChildren<PrestartMainPage>();
        yield return StartCoroutine(menu.init());
    }

    private IEnumerator Menu_End()
    {
        FXManager.Instance.setLoadingEnable(true);
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(true, 0.1f, 100));
        // Unity names an instantiated prefab copy with a "(Clone)" suffix, so renaming the prefab
        // breaks this lookup.
        GameObject go = GameObject.Find("Prestart(Clone)");
        PrestartMainPage page = go.GetComponentInChildren<PrestartMainPage>();
        yield return StartCoroutine(page.destroy());
    }

    #endregion

    #region Game状态所需处理的功能在此实现，须实现进入与退出状态所需完成的功能

    private IEnumerator Game_Start()
    {
        AsyncOperation async = Application.LoadLevelAsync("Game");
        yield return async;
        Instantiate(Resources.Load(GameData.StageManagerPrefabPath));
    }

    /// <summary>
    /// Unlike BirdRush_End, no fade or loading screen is shown here.
    /// </summary>
    private IEnumerator Game_End()
    {
        //释放内存
        FXManager.Instance.releaseForGame();

        //相机复位
        Transform cameraTrans = Camera.main.transform;
        Vector3 v3Temp = cameraTrans.position;
        v3Temp.x = 0;
        v3Temp.y = 0;
        cameraTrans.position = v3Temp;
        // DetachChildren unparents objects attached to the camera so the reset camera does not
        // carry them.
        cameraTrans.DetachChildren();
        //隐藏Banner广告
        AdManager.Instance.hideBannerAD();
        
        yield break;
    }

    #endregion

    #region BirdRush状态所需处理的功能在此实现，须实现进入与退出状态所需完成的功能

    private IEnumerator BirdRush_Start()
    {
        AsyncOperation async = Application.LoadLevelAsync("Game");
        yield return async;
        GameObject obj = Instantiate(Resources.Load(GameData.BirdRushPrefabPath)) as GameObject;
        BirdRushStage stage = obj.GetComponent<BirdRushStage>();
        yield return StartCoroutine(stage.init());
    }

    private IEnumerator BirdRush_End()
    {
        // The fade finishes before the loading screen is enabled, the reverse of Menu_End's order.
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(true, 1f, 100));
        FXManager.Instance.setLoadingEnable(true);
        //释放内存
        FXManager.Instance.releaseForGame();
        //相机复位
        Transform cameraTrans = Camera.main.transform;
        Vector3 v3Temp = cameraTrans.position;
        v3Temp.x = 0;
        v3Temp.y = 0;
        cameraTrans.position = v3Temp;
        cameraTrans.DetachChildren();
        //隐藏Banner广告
        AdManager.Instance.hideBannerAD();
        yield break;
    }

    #endregion


    #region Reward状态所需处理的功能在此实现，须实现进入与退出状态所需完成的功能

    private IEnumerator Reward_Start()
    {
        AsyncOperation async = Application.LoadLevelAsync("InGameReward");
        yield return async;
        GameObject obj = Instantiate(Resources.Load(GameData.RewardPrefabPath)) as GameObject;
        RewardScene reward = obj.GetComponent<RewardScene>();
        yield return StartCoroutine(reward.init(true));
    }

    private IEnumerator Reward_End()
    {
        FXManager.Instance.setLoadingEnable(true);
        yield return StartCoroutine(FXManager.Instance.screenToBlack_p(true, 0.1f, 100));
        GameObject go = GameObject.Find("Reward(Clone)");
        RewardScene page = go.GetComponentInChildren<RewardScene>();
        yield return StartCoroutine(page.destroy());

        //尝试播放
        if (Common.random(GameData.InterstitialAdProbability, 1000))
        {
            AdManager.Instance.showInterstitialAD();
        }
    }


    private IEnumerator BirdReward_Start()
    {
        AsyncOperation async = Application.LoadLevelAsync("InGameReward");
        yield return async;
        GameObject obj = Instantiate(Resources.Load(GameData.RewardPrefabPath)) as GameObject;
        RewardScene reward = obj.GetComponent<RewardScene>();
        // Same scene and prefab as Reward_Start, differing only in the false argument to init.
        yield return StartCoroutine(reward.init(false));
    }

    #endregion

    #region Tutorial状态所需处理的功能在此实现，须实现进入与退出状态所需完成的功能

    private IEnumerator Tutorial_Start()
    {
        AsyncOperation async = Application.LoadLevelAsync("Tutorial");
        yield return async;
        // Loading display is turned off for the tutorial; Tutorial_End turns it back on.
        FXManager.Instance.setLoadingEnable(false); 
        GameObject obj = Instantiate(Resources.Load(GameData.TutorialPrefabPath)) as GameObject;
        TutorialStage stage = obj.GetComponent<TutorialStage>();
        yield return StartCoroutine(stage.init());
    }
    /// <summary>
    /// Unlike Game_End, banner ads are not hidden here.
    /// </summary>
    private IEnumerator Tutorial_End()
    {
        FXManager.Instance.setLoadingEnable(true);
        FXManager.Instance.releaseForGame();
        Transform cameraTrans = Camera.main.transform;
        Vector3 v3Temp = cameraTrans.position;
        v3Temp.x = 0;
        v3Temp.y = 0;
        cameraTrans.position = v3Temp;
        cameraTrans.DetachChildren();
        yield break;
    }
    #endregion

}
