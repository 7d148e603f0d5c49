/*
 * On a mouse release with no run active, resets the in-game reward UI and plays its reward
 * sequence with a random score, a random coin count and an all-zero item array. m_start blocks
 * overlapping runs.
 */
using UnityEngine;
using System.Collections;

public class RewardTest : MonoBehaviour
{
	public InGameUICtr ui;
	private bool m_start;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetMouseButtonUp(0) && !m_start)
		{
			ui.rewardReset();
			StartCoroutine(reward());
		}
	}

	private IEnumerator reward()
	{
		m_start = true;
		int targetPoint = Random.Range(99, 999999);
		int targetCoin_1 = Random.Range(99, 9999);
		float[] items = new float[(int)GameData.Item.Max];
		for(int i = 0; i < items.Length; i++)
			items[i] = 0f;
		yield return StartCoroutine(ui.rewardProc(targetPoint, targetCoin_1, items));
		m_start = false;
	}
}
