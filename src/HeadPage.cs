/*
 * Shows the player's rice-ball stock and best score in the header, and also the coins when
 * AutoUpdateCoin is set, refreshing them from PlayerData every frame once pageInit has found it.
 * Coins count toward the stored total at a rate set by the gap instead of jumping. Rice balls
 * refill over time: checkRiceBallTime reads the current time from a web response, credits whole
 * refill periods since the last use and starts a countdown for the rest. The countdown, resuming
 * the app and PlayerData's change event also call it, and m_busy keeps one time request running at
 * a time.
 */
using UnityEngine;

using System.Collections;
using System;

/// <summary>
/// user's resource
/// </summary>
public class HeadPage : UIPage
{
    public UILabel m_riceBallText, m_coinText, m_bestScoreText, m_bestScoreLabelText;
    public UILabel m_timerTextMesh;
    public GameObject m_riceballTimerGO;
    public GameObject[] m_riceBallGOs;

    PlayerData m_playerData;
    /// <summary>
    /// Seconds left until the next refill; counted down only while no check is running.
    /// </summary>
    float m_riceTimer;
    bool m_busy;
    /// <summary>
    /// True while a coin count runs with a fixed rate; cleared when the target changes, so the rate
    /// is recomputed.
    /// </summary>
    bool m_defineDiff;

    /// <summary>
    /// Whether the last time request succeeded; the refill timer stays hidden when it did not.
    /// </summary>
    bool m_netEnable;
    int m_targetCoin;
    int m_curCoin;
    int m_playDiff;

    bool m_autoUpdateCoin = true;
    public bool AutoUpdateCoin
    {
        get { return m_autoUpdateCoin; }
        set { m_autoUpdateCoin = value; }
    }

    private void Update()
    {
        // Until pageInit finds PlayerData, the header does nothing.
        if (m_playerData == null)
        {
            return;
        }
        if (m_autoUpdateCoin)
        {
            updateCoinInfo();
        }
        updateBestScore();
        updateRiceBallTimer();
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (m_playerData != null)
            {
                // Refill time may have passed while the app was paused, so the stock is rechecked
                // on resume.
                StartCoroutine(checkRiceBallTime());
            }
        }
    }

    private void OnDestroy()
    {
        if (m_playerData != null)
        {
            m_playerData.OnRiceBallValueChange -= onRiceBallValueChange;
        }
    }

    void updateRiceBallTimer()
    {
        if (m_riceTimer > 0 && !m_busy)
        {
            m_riceTimer -= Time.deltaTime;
            // The check starts once, on the frame the countdown crosses zero; after that the outer
            // test stops the countdown until a check sets a new time.
            if (m_riceTimer < 0)
            {
                StartCoroutine(checkRiceBallTime());
            }
            m_timerTextMesh.text = Common.TimeStr(m_riceTimer);
        }
    }

    void updateCoinInfo()
    {
        if (m_targetCoin != m_playerData.getCoin())
        {
            m_defineDiff = false;
            m_targetCoin = m_playerData.getCoin();
        }
        if (m_targetCoin != m_curCoin && !m_defineDiff)
        {
            m_defineDiff = true;
            int diff = m_targetCoin - m_curCoin;
            int newDiffAbs = Mathf.Abs(diff);
            string newDiffPerSecStr = newDiffAbs.ToString();
            int length = newDiffPerSecStr.Length;
            // The rate is the gap's leading digit times its place value, doubled: a gap of 347
            // gives 300 × 2 = 600 coins per second.
            m_playDiff = (int)Mathf.Pow(10f, length - 1) * int.Parse(newDiffPerSecStr[0].ToString()) *
                    (int)Mathf.Sign(diff) * 2;
        }
        if (m_defineDiff)
        {
            int deltaCoin = (int)(m_playDiff * Time.deltaTime);
            float sign = Mathf.Sign(m_playDiff);
            if (Mathf.Abs(deltaCoin) < 10)
            {
                deltaCoin = (int)sign;
            }
            deltaCoin = System.Math.Min(System.Math.Abs(m_targetCoin - m_curCoin), Mathf.Abs(deltaCoin)) * (int)sign;
            m_curCoin += deltaCoin;
            if (m_curCoin == m_targetCoin)
            {
                m_defineDiff = false;
            }
            m_coinText.text = m_curCoin.ToString();
        }
    }

    void updateBestScore()
    {
        m_bestScoreText.text = ((int)PlayerData.Instance.Score).ToString();
    }

    void refreshRiceBall()
    {
        // Above the maximum, only the first icon stays lit and a ": N" label shows the count.
        bool richCondition = m_playerData.CurRiceBallNumber > GameData.MaxRiceBall;

        for (int i = 0; i < m_riceBallGOs.Length; i++)
        {
            bool activeRiceBall = i < m_playerData.CurRiceBallNumber;
            if (i != 0 && richCondition)
            {
                activeRiceBall = false;
            }
            m_riceBallGOs[i].SetActive(activeRiceBall);
        }
        m_riceBallText.gameObject.SetActive(richCondition);
        if (richCondition)
        {
            m_riceBallText.text = ": " + m_playerData.CurRiceBallNumber;
        }
    }

    void refreshRiceBallTimerVisable()
    {
        // The timer is hidden when offline or full, and shown again with a fresh check when the
        // stock is below the maximum.
        if (!m_netEnable || (m_playerData.CurRiceBallNumber >= GameData.MaxRiceBall && m_riceballTimerGO.activeSelf == true))
        {
            m_riceballTimerGO.SetActive(false);
        }
        else if (m_playerData.CurRiceBallNumber < GameData.MaxRiceBall && m_riceballTimerGO.activeSelf == false)
        {
            m_riceballTimerGO.SetActive(true);
            StartCoroutine(checkRiceBallTime());
        }

        if (m_riceballTimerGO.activeSelf)
        {
            // The timer sits over the first empty slot, which is the icon at index
            // CurRiceBallNumber.
            m_riceballTimerGO.transform.position = m_riceBallGOs[m_playerData.CurRiceBallNumber].transform.position;
        }
    }

    void onRiceBallValueChange()
    {
        refreshRiceBallIcon();
    }

    public override void pageInit()
    {
        m_playerData = PlayerData.Instance;
        GameData.setUILabelTextFromCSV(m_bestScoreLabelText, GameData.TextsCSV.BESTSCORE_TEXT);

        if (m_playerData == null)
        {
            return;
        }
        m_playerData.OnRiceBallValueChange += onRiceBallValueChange;

        if (m_autoUpdateCoin)
        {
            // The display starts at the stored total, so it does not count up from zero.
            m_targetCoin = m_curCoin = m_playerData.getCoin();
            m_coinText.text = m_targetCoin.ToString();
        }

        StartCoroutine(checkRiceBallTime());
    }
    public void refreshRiceBallIcon()
    {
        StartCoroutine(checkRiceBallTime());
    }

    IEnumerator checkRiceBallTime()
    {
        if (m_busy)
        {
            yield break;
        }

        // A full stock needs no time request, but its icons are still refreshed below.
        if (m_playerData.CurRiceBallNumber < GameData.MaxRiceBall)
        {
            m_busy = true;

            WWW www = new WWW("http://www.google.com");
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            DateTime curTime;
            // A missing or unreadable Date header leaves the refill as it is.
            if (Common.tryGetServerTime(www, out curTime))
            {
                TimeSpan deltaTime = curTime - m_playerData.RiceBallUseTime;

                // seperate the total delta time to integer count and offset second
                int obtainRiceBall = (int)(deltaTime.TotalSeconds / GameData.RiceBallTime);
                // The remainder is kept: if RiceBallTime were 600 and 1500 s had passed, 2 balls
                // are added, the use time moves to now minus 300 s and the countdown restarts at
                // 300 s.
                float offsetTime = (float)deltaTime.TotalSeconds - GameData.RiceBallTime * obtainRiceBall;

                m_playerData.addRiceBall(obtainRiceBall, (curTime - TimeSpan.FromSeconds(offsetTime)));
                if (m_playerData.CurRiceBallNumber < GameData.MaxRiceBall)
                {
                    m_riceTimer = GameData.RiceBallTime - offsetTime;
                }
            }
            // Set whether or not a time was read.
            m_netEnable = www.error == null;
            m_busy = false;
        }
        refreshRiceBall();
        refreshRiceBallTimerVisable();
    }
}
