/*
 * Fills the bird-stage reward panel with the base coin count, a description whose "{n}" becomes
 * the current stage's coin multiplier, and the multiplied total. It is a coroutine only in form,
 * because all its work happens on the first step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdRewardPage : UIPage
{
    public TextMesh m_titalText;
    public TextMesh m_coinText;
    public TextMesh m_description;
    public TextMesh m_totalCoinText;
    public GameObject m_mainRolePoint;
    public IEnumerator show(int baseCoin)
    {
        base.pageShow();
        CSVLoader txtSystem = GameData.m_allTextCSV;
        txtSystem.searchKey("BirdRewardTitalText");
        m_titalText.text = txtSystem.getString();
        m_coinText.text = baseCoin.ToString();
        txtSystem.searchKey("BirdRewardDescriptionText");
        m_description.text = txtSystem.getString();
        float multiplications = GameData.BirdStageCoinRate[GameData.m_birdStageSceneIndex];
        m_description.text = m_description.text.Replace("{n}",
            multiplications.ToString());
        // The total is rounded down: 25 base coins at a 1.5 rate show "= 37".
        m_totalCoinText.text = "= " + Mathf.FloorToInt(baseCoin * multiplications).ToString();
        yield break;
    }
}
