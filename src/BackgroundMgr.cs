/*
 * Builds and recycles a four-track scrolling background. init gives each track a TranslateTween
 * with its own x velocity, keeps those base velocities for restoring, and seeds the current
 * scene's first tiles. Each tile's BackgroundSensor chains a weighted-random successor through
 * OnCloseCamera and hands the tile back to m_reuseMgr under an inactive pool through OnExit.
 * changeBackground and birdStageFadeOut queue "_05" transition tiles and black filler cells on the
 * fourth track. onChanged then rebuilds the other live tiles from the new scene and reports
 * through OnChanged. init must run first, because it creates the tweens and the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BackgroundMgr : MonoBehaviour
{
    /// <summary>
    /// Receives the value GameData.getTimeFromPosX gives for the right edge of the tile that
    /// triggered onChanged.
    /// </summary>
    public Action<float> OnChanged;
    /// <summary>
    /// Raised when the "_05" tile placed by birdStageFadeOut scrolls fully past the camera's left
    /// edge.
    /// </summary>
    public Action OnBirdFadeOutEnd;

    public List<GameObject> m_backgroundRootList = new List<GameObject>();
    public GameObject[] m_tracks;
    public GameObject m_black;
    /// <summary>
    /// Returned tiles are parked under this object, which init deactivates so parked tiles are
    /// neither drawn nor updated.
    /// </summary>
    private GameObject m_reusePool;

    /// <summary>
    /// Each track's tween mapped to its base x velocity, so setBackgroundLookNormal can restore it
    /// after setBackgroundLookStop.
    /// </summary>
    private Dictionary<TranslateTween, float> m_transTweenDict = new Dictionary<TranslateTween, float>();

    /// <summary>
    /// Index into m_backgroundRootList of the scene whose tiles are being spawned; changeBackground
    /// moves it to the new scene.
    /// </summary>
    private int m_curSceneIndex;

    public int CurSceneIndex
    {
        get { return m_curSceneIndex; }
        set { m_curSceneIndex = value; }
    }
	// Use this for initialization
	void Start ()
    {


	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Tiles are taken with get and handed back with back in onBackgroundExit.
    /// </summary>
    private ReuseManager m_reuseMgr = new ReuseManager();

    public void init()
    {
        // One cell width in world units, the same as m_cellRect.width; tracks 2 and 4 are slowed
        // by fractions of it.
        float width = 12.8f;

        // background
        float track1Vel = GameData.m_speed;
        // With m_speed 10, track 2 gets 10 - 1.28 = 8.72, track 4 gets 10 - 8.96 = 1.04, and track
        // 3 stays at 0.
        float track2Vel = GameData.m_speed - width * 0.1f;
        float track3Vel = 0.0f;
        float track4Vel = GameData.m_speed - width * 0.7f;

        TranslateTween tween;
        // m_tracks is indexed 0 to 3 directly, so it needs at least four entries; m_tracksSpeed
        // keeps the same values for the chest timing in changeBackground.
        tween = m_tracks[0].AddComponent<TranslateTween>();
        tween.m_velocity.x = track1Vel;
        m_transTweenDict.Add(tween, track1Vel);
        m_tracksSpeed[0] = track1Vel;
        
        tween = m_tracks[1].AddComponent<TranslateTween>();
        tween.m_velocity.x = track2Vel;
        m_transTweenDict.Add(tween, track2Vel);
        m_tracksSpeed[1] = track2Vel;
        
        tween = m_tracks[2].AddComponent<TranslateTween>();
        tween.m_velocity.x = track3Vel;
        m_transTweenDict.Add(tween, track3Vel);
        m_tracksSpeed[2] = track3Vel;
        
        tween = m_tracks[3].AddComponent<TranslateTween>();
        tween.m_velocity.x = track4Vel;
        m_transTweenDict.Add(tween, track4Vel);
        m_tracksSpeed[3] = track4Vel;

        // Pool object sits under this manager and is inactive, so tiles moved here by
        // onBackgroundExit drop out of the scene.
        m_reusePool = new GameObject("reusePool");
        Common.changGOParent(m_reusePool, this.gameObject, true, true);
        m_reusePool.SetActive(false);

        // Tweens start disabled, so the background stays still until setTweenEnable(true).
        setTweenEnable(false);
        
        #region white alpha

        // With the FrontAlpha item, each sprite in m_frontSprints is drawn at half opacity.
        if (GameData.hasGameItemFlags(GameData.GameItem.FrontAlpha))
        {
            foreach (var root in m_frontSprints)
            {
                Color color = root.color;
                color.a = 0.5f;
                root.color = color;
            }
        }

        #endregion

        #region init scene
        // Seeds tiles of the current scene on every track at this object's position; later tiles
        // come only from sensor callbacks.
        setupBackground(m_backgroundRootList[m_curSceneIndex], this.transform.position);
        #endregion
    }

    public void setTweenEnable(bool enable)
    {
        foreach (var tween in m_transTweenDict.Keys)
        {
            tween.enabled = enable;
        }
    }

    /// <summary>
    /// Gives every track the same x velocity as track 1; the base values in m_transTweenDict are
    /// untouched, so setBackgroundLookNormal can undo it.
    /// </summary>
    public void setBackgroundLookStop()
    {
        foreach (var tween in m_transTweenDict.Keys)
        {
            tween.m_velocity.x = GameData.m_speed;
        }
    }

    public void setBackgroundLookNormal()
    {
        foreach (var tween in m_transTweenDict.Keys)
        {
            Vector2 vel = tween.m_velocity;
            vel.x = m_transTweenDict[tween];
            tween.m_velocity = vel;
        }
    }

    public void birdStageFadeOut()
    {
        // World x of the right screen edge; the "_05" tile is placed one cell width beyond it, out
        // of view.
        float camX = (Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0))).x;
        GameObject root = m_backgroundRootList[m_curSceneIndex];

        // This tile's OnExit goes only to onFadeOutEnd, so leaving the screen raises
        // OnBirdFadeOutEnd instead of recycling the tile.
        GameObject go = m_reuseMgr.get(Common.deepFind(root, "_05")) as GameObject;
        BackgroundSensor sensor = go.GetComponent<BackgroundSensor>();
        sensor.OnExit += onFadeOutEnd;
        go.SetActive(true);

        Common.changGOParent(go, m_tracks[3], true, false);
        go.transform.position = new Vector3(m_cellRect.width + camX, go.transform.position.y, go.transform.position.z);
        Vector3 scaleVec = go.transform.localScale;
        // Positive x scale shows the tile unmirrored; the next-scene tile in changeBackground is
        // mirrored with a negative scale.
        scaleVec.x = Mathf.Abs(scaleVec.x);
        go.transform.localScale = scaleVec;

        #region black
        Vector3 firstPos = go.transform.position;
        // Two black cells follow the "_05" tile, each one cell width further right, and each is
        // recycled on exit.
        int blackNum = 2;
        while (blackNum > 0)
        {
            GameObject blackGo = m_reuseMgr.get(m_black) as GameObject;
            blackGo.SetActive(true);
            blackGo.GetComponent<BackgroundSensor>().OnExit += onBackgroundExit;

            Common.changGOParent(blackGo, m_tracks[3], true, false);
            firstPos = new Vector3(firstPos.x + m_cellRect.width, firstPos.y, firstPos.z);
            blackGo.transform.position = firstPos;

            --blackNum;
        }
        #endregion
    }

    /// <summary>
    /// Queues on track 4 the current scene's "_05" tile just off-screen right, then black cells
    /// covering the chest time when hasChest is set, then the next scene's mirrored "_05" tile,
    /// whose OnCloseCamera runs onChanged. index must be valid in m_backgroundRootList.
    /// </summary>
    public void changeBackground(int index, bool hasChest)
    {
        float camX = (Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0))).x;
        GameObject root = m_backgroundRootList[m_curSceneIndex];
        GameObject go = m_reuseMgr.get(Common.deepFind(root, "_05")) as GameObject;
        BackgroundSensor sensor = go.GetComponent<BackgroundSensor>();
        sensor.OnExit += onBackgroundExit;
        go.SetActive(true);

        Common.changGOParent(go, m_tracks[3], true, false);
        go.transform.position = new Vector3(m_cellRect.width + camX, go.transform.position.y, go.transform.position.z);
        Vector3 scaleVec = go.transform.localScale;
        scaleVec.x = Mathf.Abs(scaleVec.x);
        go.transform.localScale = scaleVec;

        #region black
        Vector3 firstPos = go.transform.position;
        if (hasChest)
        {
            // Seconds one cell takes to pass: with width 12.8, a track 4 speed of 1.04 and a stage
            // speed of 5.36 this is 12.8 / 6.4 = 2, so a ChestTime of 5 adds cells at timer 0, 2
            // and 4, which is three cells.
            float time = m_cellRect.width / (Mathf.Abs(m_tracksSpeed[3]) + GameData.getStageSpeed());
            float timer = 0.0f;
            float total = GameData.ChestTime;
            // The time check keeps the loop from running forever when time is zero and timer could
            // never grow.
            while (timer < total && time != 0.0f)
            {
                GameObject blackGo = m_reuseMgr.get(m_black) as GameObject;
                blackGo.SetActive(true);
                BackgroundSensor blackSensor = blackGo.GetComponent<BackgroundSensor>();
                blackSensor.OnExit += onBackgroundExit;

                Common.changGOParent(blackGo, m_tracks[3], true, false);
                firstPos = new Vector3(firstPos.x + m_cellRect.width, firstPos.y, firstPos.z);
                blackGo.transform.position = firstPos;

                timer += time;
            }
        }
        #endregion

        // next
        root = m_backgroundRootList[index];
        go = m_reuseMgr.get(Common.deepFind(root, "_05")) as GameObject;
        BackgroundSensor sensor1 = go.GetComponent<BackgroundSensor>();
        sensor1.OnExit += onBackgroundExit;
        // Only this tile is wired to onChanged, so the scene swap starts when the new scene's tile
        // nears the left edge.
        sensor1.OnCloseCamera += onChanged;
        go.SetActive(true);

        Common.changGOParent(go, m_tracks[3], true, false);
        // Placed one cell to the right of the last black cell, or of the "_05" tile when no black
        // cells were added.
        go.transform.position = new Vector3(m_cellRect.width + firstPos.x, firstPos.y, firstPos.z);
        scaleVec = go.transform.localScale;
        scaleVec.x = -Mathf.Abs(scaleVec.x);
        go.transform.localScale = scaleVec;

        // Set now, so that onChanged, which runs later, builds its tiles from the new scene.
        m_curSceneIndex = index;
    }

    public void setTrackSpeed(int index, float speed)
    {
        // Looks the tween up by its position in m_transTweenDict's key list, not through m_tracks;
        // the stored base velocity is not changed, so setBackgroundLookNormal brings back the init
        // value.
        List<TranslateTween> tweens = new List<TranslateTween>(m_transTweenDict.Keys);
        tweens[index].m_velocity.x = speed;
    }

    public void setTrackEnable(int index, bool enable)
    {
        // An index past the end of m_tracks is ignored.
        if (m_tracks.Length <= index)
        {
            return;
        }
        m_tracks[index].SetActive(enable);
    }

    private void setupBackground(GameObject root, Vector3 pos)
    {
        int trackNum = m_tracks.Length;
        for (int i = 0; i < trackNum; i++)
        {
            // Track i takes the root's child named "_0" + (i + 1), from "_01" for track 0 up to
            // "_04" for track 3.
            createTrackGO(root, pos, "_0" + (i + 1), m_tracks[i]);
        }
    }

    /// <summary>
    /// Takes a pooled instance of the named group, parents it to trackGO at pos with local z 0, and
    /// activates it. With next set, tracks other than track 1 at once chain one successor, which
    /// subscribes itself. Otherwise the tile subscribes to OnCloseCamera only if hasCallBack is
    /// set.
    /// </summary>
    private void createTrackGO(GameObject root, Vector3 pos, string name, GameObject trackGO, bool next = true, bool hasCallBack = true)
    {
        GameObject group = Common.deepFind(root, name);
        GameObject first = m_reuseMgr.get(group) as GameObject;
        // Dropping "(Clone)" lets the name checks for "_04_" and "_05" elsewhere match pooled
        // copies.
        first.name = first.name.Replace("(Clone)", string.Empty);
        BackgroundSensor firstSensor = first.GetComponent<BackgroundSensor>();
        firstSensor.OnExit += onBackgroundExit;

        Common.changGOParent(first, trackGO, true, false);
        first.transform.position = pos;
        // Local z is forced to 0 so the tile sits at its track's depth whatever pos's z was.
        first.transform.localPosition = new Vector3(first.transform.localPosition.x, first.transform.localPosition.y, 0.0f);

        first.SetActive(true);

        if (trackGO != m_tracks[0] && next)
        {
            onBackgroundCloseCamera(firstSensor);
        }
        else if (hasCallBack)
        {
            firstSensor.OnCloseCamera += onBackgroundCloseCamera;
        }
    }

    private void onBackgroundExit(BackgroundSensor bs)
    {
        // reset clears both callbacks before pooling, so a reused tile starts with no handlers
        // left over from its last use.
        bs.reset();

        Common.changGOParent(bs.gameObject, m_reusePool, false, false);

        m_reuseMgr.back(bs.gameObject);
    }

    private void onBackgroundCloseCamera(BackgroundSensor bs)
    {
        // no is out of range only when m_group is empty, because randomGroup then returns 0; an
        // empty group ends that track's chain.
        int no = randomGroup(bs.m_group);
        if (bs.m_group.Length <= no)
        {
            return;
        }
        GameObject go = m_reuseMgr.get(bs.m_group[no].gameObject) as GameObject;
        BackgroundSensor sensor = go.GetComponent<BackgroundSensor>();
        sensor.name = sensor.name.Replace("(Clone)", string.Empty);
        sensor.OnExit += onBackgroundExit;
        sensor.OnCloseCamera += onBackgroundCloseCamera;

        sensor.gameObject.SetActive(true);

        // The successor goes one cell to the right of bs, or one front cell (25.6) when bs's name
        // contains "_04_".
        float width = m_cellRect.width;

        if (bs.name.Contains("_04_"))
        {
            width = m_frontCellRect.width;
        }

        sensor.transform.position = bs.transform.position + new Vector3(width, 0.0f, 0.0f);
        // Takes bs's parent, so it moves with the same track tween.
        sensor.transform.parent = bs.transform.parent;
    }

    /// <summary>
    /// A normal cell is 12.8 by 7.2; a front cell is twice as wide.
    /// </summary>
    private Rect m_cellRect = new Rect(0, 0, 12.8f, 7.2f);
    private Rect m_frontCellRect = new Rect(0, 0, 25.6f, 7.2f);

    /// <summary>
    /// Weighted pick by m_probability, returning index 0 when nothing matches or the group is
    /// empty.
    /// </summary>
    int randomGroup(BackgroundSensor[] group)
    {
        int no = 0;
        int length = group.Length;
        float probs = 0.0f;
        for (int i = 0; i < length; i++)
        {
            probs += group[i].m_probability;
        }

        float ret = UnityEngine.Random.Range(0.0f, probs);

        for (int i = 0; i < length; i++)
        {
            if (ret < group[i].m_probability)
            {
                no = i;
                break;
            }
            else
            {
                ret -= group[i].m_probability;
            }
        }

        return no;
    }

    /// <summary>
    /// Filled by init; changeBackground reads only index 3.
    /// </summary>
    private float[] m_tracksSpeed = new float[] { 1, 1, 1, 1 };

    [SerializeField]
    public SpriteRenderer[] m_frontSprints;

    private void onFadeOutEnd(BackgroundSensor bs)
    {
        if (OnBirdFadeOutEnd != null)
        {
            OnBirdFadeOutEnd();
        }
    }

    /// <summary>
    /// Runs when the next scene's "_05" tile nears the left edge. On each track, every live tile
    /// except transition, shadow and black ones is rebuilt at the same position from the scene now
    /// in m_curSceneIndex, and the old tile is recycled.
    /// </summary>
    private void onChanged(BackgroundSensor bs)
    {
        GameObject root = m_backgroundRootList[m_curSceneIndex];
        Vector3 pos = Vector3.zero;

        int trackNum = m_tracks.Length;
        for (int i = 0; i < trackNum; i++)
        {
            BackgroundSensor[] sensors = m_tracks[i].GetComponentsInChildren<BackgroundSensor>();
            foreach (var sensor in sensors)
            {
                if (sensor.name.Contains("_05") ||
                    sensor.name.Contains("shadow") ||
                    sensor.name.Contains("Black"))
                {
                    continue;
                }
                pos = sensor.transform.position;
                // next is false, so no successor is chained here; the new tile takes OnCloseCamera
                // only if the old tile was still waiting for it.
                createTrackGO(root, pos, "_0" + (i + 1), m_tracks[i], false, sensor.OnCloseCamera != null);
                onBackgroundExit(sensor);
            }
        }

        if (OnChanged != null)
        {
            // bs's x plus half a cell is its right edge, matching BackgroundSensor's bounds.
            OnChanged(GameData.getTimeFromPosX(bs.transform.position.x + m_cellRect.width * 0.5f));
        }
    }
}
