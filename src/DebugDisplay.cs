using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugDisplay : MonoSingleton<DebugDisplay>
{
	public static DebugDisplay Instance
	{
		get
		{
			if (m_Instance == null)
			{
                m_Instance = (Instantiate(Resources.Load(GameData.DebugDisplayPrefabPath)) as GameObject).GetComponent<DebugDisplay>();
			}
			return m_Instance;
		}
	}

	public GUIText m_appendText;
    public GUIText m_rewardInfo;
	private bool m_dirty = false;
	//store the text
	Queue<string> m_appendTextQue = new Queue<string>();

	//delete too much text
	const int AppendQueSize = 10;//must larger than 0

	const bool Enable =
#if SELSATIA_DEBUG
	true;
#else
	false;
#endif
	public override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
		m_appendText.gameObject.SetActive(false);
        m_rewardInfo.gameObject.SetActive(false);
	}

	public void Update()
	{
		if (m_dirty == true)
		{
			refreshAppendText();
			m_dirty = false;
		}
	}

	public override void Init()
	{
		base.Init();
	}
	//when u append the text u can not see it, until u refresh the text in update.
	public void appendTextWhenUpdate(string text)
	{
		m_appendTextQue.Enqueue(text);
		if (m_appendTextQue.Count > AppendQueSize)
		{
			m_appendTextQue.Dequeue();
		}
		m_dirty = true;
	}
    [System.Diagnostics.Conditional("SELSATIA_DEBUG")]
	public void appendText(string text)
	{
		m_appendTextQue.Enqueue(text);
		if (m_appendTextQue.Count > AppendQueSize)
		{
			m_appendTextQue.Dequeue();
		}
		refreshAppendText();
        Debug.Log(text);
        
	}
    [System.Diagnostics.Conditional("SELSATIA_DEBUG")]
    public void setRewardInfoText(string text)
    {
        m_rewardInfo.text = text;
    }

	private void refreshAppendText()
	{
		m_appendText.text = string.Join("\n", m_appendTextQue.ToArray());
	}
}
