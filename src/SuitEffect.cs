/*
 * Turns the current suit and its level into score, speed and rate modifiers. Start reads CurSuit
 * and that suit's level from PlayerData, then picks the effect values from
 * GameData.m_suitEffectList by level minus one and then by suit. Each bonus method checks the suit
 * index and reads the first or second value, mostly as a percentage. For any other suit it returns
 * a neutral value, which is 1 for multipliers and 0 for additions.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuitEffect : MonoSingleton<SuitEffect> {

    public bool IsRush
    {
        get;
        set;
    }

    private PlayerData m_playerData;

    private int m_suitIndex;

    private int m_lv;

    private List<int> m_effectList = new List<int>();

	void Start () {
        m_playerData = PlayerData.Instance;
        m_suitIndex = m_playerData.CurSuit;
        m_lv = m_playerData.getCurSuitLevel();
        // Levels start at 1, so level 1 uses row 0.
        m_effectList = GameData.m_suitEffectList[m_lv-1][m_suitIndex];
        IsRush = false;
	}
	
	void Update () {
	
	}

    void OnDestroy()
    {
        Destroy(m_Instance);
    }

    #region Function

    /// <summary>
    /// 擊中敵人，回傳分數
    /// </summary>
    public float hitEnemyBouns(EnemyManager.EnemyType type, bool strike, float score)
    {
        if (m_suitIndex == 2)
        {
            if (type == EnemyManager.EnemyType.Bird || type == EnemyManager.EnemyType.GoldBird)
            {
                // Suit 2 raises bird and gold bird scores by the first value as a percentage, and
                // suit 0 raises every enemy score the same way. Example: a value of 20 turns 100
                // into 120.
                score *= (1 + m_effectList[0] / 100f);
            }
        }
        if (m_suitIndex == 0)
        {
            score *= (1 + m_effectList[0] / 100f);
        }

        return score;
    }

    /// <summary>
    /// 進入新場景，回傳分數
    /// </summary>
    public float newSceneBouns()
    {
        if (m_suitIndex == 1)
        {
            // Returns the raw first value as flat points, not as a percentage.
            return m_effectList[0];
        }
        return 0;
    }

    /// <summary>
    /// 當前Combo數到達時，回傳分數
    /// </summary>
    public int comboBouns(int score)
    {
        if (m_suitIndex == 3)
        {
            // Rounded down. Example: a score of 25 with a value of 10 gives floor(27.5) = 27.
            score = Mathf.FloorToInt(score * (1 + m_effectList[0] / 100f));
        }
        return score;
    }

    /// <summary>
    /// 增加金色小鳥出現機率
    /// </summary>
    public float addGoldenBirdRate()
    {
        if (m_suitIndex == 5)
        {
            return 1 + m_effectList[0]/100f;
        }
        return 1;
    }

    public float addSpeed()
    {
        if (m_suitIndex == 6)
        {
            // Suit 6 uses its first value as an added speed fraction and its second value as the
            // overall score multiplier.
            return m_effectList[0] / 100f;
        }
        return 0;
    }

    public float allScoreBouns()
    {
        if (m_suitIndex == 6)
        {
            return 1 + m_effectList[1] / 100f;
        }
        return 1;
    }

    public float armorBouns()
    {
        if (m_suitIndex == 4)
        {
            return 1 + m_effectList[1] / 100f;
        }
        return 1;
    }

    public float coinBouns()
    {
        if (m_suitIndex == 5)
        {
            // Suit 5 has two effects: its first value raises the golden bird rate and its second
            // value raises coins.
            return 1 + m_effectList[1] / 100f;
        }
        return 1;
    }

    #endregion

   

}
