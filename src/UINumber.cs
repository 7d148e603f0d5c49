/*
 * Draws an integer or short string as a row of sprite characters, one child SpriteRenderer per
 * slot. SetNumber either jumps straight to a value or sets a target that Update counts toward at
 * PlayDiffPerSec per second, firing OnUpdateNumberStart and OnUpdateNumberEnd around the count.
 * ShowNowNumber resizes the pool of child renderers, lays them out right to left with
 * CalcDigitPosX and assigns sprites from NumSprite, indexed by digit value or by a character's
 * position in Lable. A negative number switches the component to string mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(SetSpriteLayer))]
public class UINumber : MonoBehaviour
{
    public int PlayDiffPerSec = 10;
    public bool AutoPlayDiffPerSec = true;

    public Action OnUpdateNumberEnd;
    public Action OnUpdateNumberStart;

    public AlignType TextAlign;
    public float DigitMargin;

    [HideInInspector]
    public List<Sprite> NumSprite = new List<Sprite>();
    /// <summary>
    /// Minimum slot count; numbers are padded with leading zeros, e.g. 42 with DigitLength 5 shows
    /// 00042, and -1 means no padding.
    /// </summary>
    public int DigitLength = -1;

    public bool UseString = false;
    private static List<char> Lable = new List<char>{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '.', '-', '=', 'x', '+', '/', '%', ':', '"', '\'', '.', 'm', '!', '~', '*'};
    public string InputStr = string.Empty;

    public Color NumberColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// True while idle; cleared during a count so OnUpdateNumberEnd fires once when the count
    /// finishes.
    /// </summary>
    private bool m_updateNowNumberEnd = true;
    private int m_targetNumber;
    private int m_nowNumber;
    /// <summary>
    /// Time base for counting; ShowNowNumber resets it after each visible step.
    /// </summary>
    private float m_lastUpdated;
    private List<SpriteRenderer> m_sr = new List<SpriteRenderer>();
    private SetSpriteLayer m_sortingLayer;
    void Start()
    {
        m_sortingLayer = GetComponent<SetSpriteLayer>();
        ShowNowNumber();
    }

    void Update()
    {
        UpdateNowNumber();
    }

    public void StopPlay()
    {
        m_nowNumber = m_targetNumber;
        ShowNowNumber();
    }

    public void SetNumber(int newNum, bool effectEnable = false)
    {
        // A call equal to the current target does nothing, even during a count.
        if (newNum == m_targetNumber)
        {
            return;
        }
        if (effectEnable)
        {
            m_targetNumber = newNum;
            m_lastUpdated = Time.time;
            if (AutoPlayDiffPerSec)
            {
                updatePlayDiffPerSec();
            }
            if (OnUpdateNumberStart != null)
            {
                OnUpdateNumberStart();
            }
        }
        else
        {
            m_targetNumber = m_nowNumber = newNum;
            ShowNowNumber();
        }
    }
    public void addNumber(int add, bool effectEnable = false)
    {
        // Adds to the target, not the displayed value, and clamps at zero; e.g. target 3 with add
        // -5 gives 0.
        int target = m_targetNumber + add;
        if(target<0)
        {
            target = 0;
        }
        SetNumber(target,false);
    }
    /// <summary>
    /// The text is drawn only while UseString is true; otherwise it is stored and the number is
    /// redrawn.
    /// </summary>
    public void setString(string str)
    {
        if(InputStr == str)
        {
            return;
        }
        InputStr = str;
        ShowNowNumber();
    }
    /// <summary>
    /// Only existing slots change; slots created later take NumberColor.
    /// </summary>
    public void setAlpha(float alpha)
    {
        for (int index = 0; index < m_sr.Count; index++)
        {
            Color c = m_sr[index].color;
            c.a = alpha;
            m_sr[index].color = c;
        }
    }

    void UpdateNowNumber()
    {
        if (m_targetNumber != m_nowNumber) 
        {
            m_updateNowNumberEnd = false;
            // Example: PlayDiffPerSec 10 and 0.25 s since the last step gives 2; under 0.1 s gives
            // 0 and the count waits.
            int updateDiff = (int)((Time.time - m_lastUpdated) * PlayDiffPerSec);
            updateDiff = Math.Min(Math.Abs(m_targetNumber - m_nowNumber), updateDiff);
            if (updateDiff > 0)
            {
                if (m_targetNumber > m_nowNumber)
                {
                    m_nowNumber += updateDiff;
                }
                else
                {
                    m_nowNumber -= updateDiff;
                }
                ShowNowNumber();
            }
        }
        else if(m_updateNowNumberEnd == false && OnUpdateNumberEnd != null)
        {
            m_updateNowNumberEnd = true;
            OnUpdateNumberEnd();
        }
    }

    void ShowNowNumber()
    {
        if (NumSprite == null || NumSprite[0] == null)
        {
            Debug.LogWarning("NumSprite is null!");
            return;
        }

        // UseString stays true afterwards, so later numbers are not drawn until it is cleared;
        // e.g. -12 is shown as the string "-12".
        if (m_nowNumber < 0 && !UseString)
        {
            Debug.LogWarning("no support negative value!\nName: " + gameObject.name + " Value: " + m_nowNumber);
            UseString = true;
            setString("-" + (-m_nowNumber));
            return;
        }

        if(m_sortingLayer == null)
        {
            m_sortingLayer = GetComponent<SetSpriteLayer>();
        }
        int totalDigit = Math.Max(m_nowNumber.ToString().Length, DigitLength);
        if (UseString)
        {
            totalDigit = Math.Max(InputStr.Length, DigitLength);
        }

        // Surplus slots are destroyed so the pool matches the slot count.
        if (m_sr.Count > totalDigit)
        {
            for (int i = totalDigit; i < m_sr.Count; i++)
            {
                Destroy(m_sr[i].gameObject);
            }

            m_sr.RemoveRange(totalDigit, m_sr.Count - totalDigit);
        }

        Bounds b = NumSprite[0].bounds;
        Vector3 size = b.size;
        List<float> posX;
        CalcDigitPosX(totalDigit, size.x, out posX);

        //fix pos
        for (int i = 0; i < m_sr.Count; i++)
        {
            m_sr[i].gameObject.transform.localPosition = new Vector3(posX[i], 0, 0);
        }

        for (int i = m_sr.Count; i < totalDigit; i++)
        {
            //add more!!
            var go = new GameObject();
            go.AddComponent<SpriteRenderer>();
            Common.changGOParent(go, this.gameObject, true, true);
            go.transform.localPosition = new Vector3(posX[i], 0, 0);
            // Sorting layer, color and layer are applied only when SetSpriteLayer is found.
            if (m_sortingLayer != null)
            {
                go.renderer.sortingLayerName = m_sortingLayer.SortingLayerName;
                go.renderer.sortingOrder = m_sortingLayer.Layer;
                (go.renderer as SpriteRenderer).color = this.NumberColor;
                go.layer = this.gameObject.layer;
                go.transform.localScale = new Vector3(1, 1, 1);
            }
            m_sr.Add(go.GetComponent<SpriteRenderer>());
        }

        if (!UseString)
        {
            var nowNum = m_nowNumber;
            // Slot 0 gets the least significant digit and sits rightmost; e.g. 507 fills slots
            // with 7, 0, 5.
            for (int digit = 0; digit < totalDigit; digit++)
            {
                int nowDigit = nowNum % 10;
                m_sr[digit].sprite = NumSprite[nowDigit];
                nowNum /= 10;
            }
        }
        else
        {
            for (int index = 0; index < totalDigit; index++)
            {
                // Characters are read from the end so slot 0 matches the rightmost character, as
                // in number mode; slots past the string start, when DigitLength exceeds
                // InputStr.Length, stay empty.
                int at = InputStr.Length - index - 1;
                char c = at >= 0 ? InputStr[at] : ' ';
                // FindIndex returns the first match, so '.' always maps to sprite 10, never 20;
                // unknown characters leave the slot blank.
                int i = Lable.FindIndex(obj => obj == c);
                if(i != -1)
                {
                    m_sr[index].sprite = NumSprite[i];
                }
                else
                {
                    m_sr[index].sprite = null;
                }
            }
        }

        m_lastUpdated = Time.time;
    }

    /// <summary>
    /// Total width is len sprite widths plus len−1 margins; Left anchors the row's left edge at 0,
    /// Center centres it, Right ends it at 0. Example: len 3, width 1, margin 0.2, Center gives
    /// width 3.4, offset −1.7 and slot positions 1.2, 0, −1.2.
    /// </summary>
    void CalcDigitPosX(int len, float spriteWidth, out List<float> posX)
    {
        posX = new List<float>();
        var width = ((len - 1) * DigitMargin) + ((float)len * spriteWidth);
        float initOffset = 0;
        if (TextAlign == AlignType.Center)
        {
            initOffset = width / -2;
        }
        else if (TextAlign == AlignType.Right)
        {
            initOffset = -width;
        }
        var startPos = initOffset + width - (spriteWidth / 2);

        for (int i = 0; i < len; i++)
        {
            posX.Add(startPos);
            startPos -= (spriteWidth + DigitMargin);
        }
    }

    void updatePlayDiffPerSec()
    {
        string diff = Mathf.FloorToInt(Mathf.Abs(m_targetNumber - m_nowNumber)).ToString();
        int length = diff.Length;
        // Keeps only the leading digit of the difference, so a count lasts about one second; e.g.
        // 347 gives 3 × 100 = 300 per second, about 1.16 s.
        PlayDiffPerSec = (int)Mathf.Pow(10, (length - 1)) * int.Parse(diff[0].ToString());
    }
}
