/*
 * Keeps an on-screen IMGUI log viewer alive across scene loads. Unity's own log messages go to the
 * first channel, and Log adds or extends named ones. A narrow button at the right edge toggles the
 * panel and pauses time while it is open. The panel lists the channels and prints the chosen one
 * in chunks.
 */
using System.Collections.Generic;
using UnityEngine;

public class IMGUIDebug : Core.Utils.BaseBehaviour
{
	const int TOGGLE_WIDTH = 25;
	/// <summary>
	/// Parallel lists: the name at each index labels the text at the same index, so index 0 is
	/// always the UNITY channel.
	/// </summary>
	List<string> m_logNames = new List<string>(){"UNITY"};
	List<string> m_logContents = new List<string>(){string.Empty};
	bool m_display;
	bool m_started;
	int m_indexToShow = -1;
	
	[SerializeField]
	int m_max = 16382;
	
	[SerializeField]
	Vector2 m_scrollPosition;

	[SerializeField]
	float m_timeScale;

	protected override void Start()
	{
		m_started = true;
		Application.logMessageReceived += HandleLog;
		Object.DontDestroyOnLoad(this.gameObject);
	}

	protected override void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}
	
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		m_logContents[0] += type.ToString() +" : "+ logString + "\nStack Trace : "+ stackTrace +"\n\n";
	}

	public void Log(string name, string log)
	{
		if(!m_logNames.Contains(name))
		{
			m_logNames.Add(name);
			m_logContents.Add(log);
		}
		else
		{
			int index = m_logNames.IndexOf(name);
			m_logContents[index] += "\n" + log;
		}
	}

	void OnGUI()
	{
		if(!m_started)
		{
			return;
		}
		
		ShowToggle();
		
		if(!m_display)
		{
			return;
		}

		ShowBody();
	}
	
	void ShowToggle()
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Space(Screen.width - TOGGLE_WIDTH);
		
		if(GUILayout.Button(string.Empty, GUILayout.Width(TOGGLE_WIDTH)))
		{
			m_display = !m_display;
			
			// While the panel is open the scale is zero, so skipping zero keeps the saved scale,
			// and closing restores it rather than zero.
			if(Time.timeScale != 0)
			{
				m_timeScale = Time.timeScale;
			}
			
			Time.timeScale = m_display? 0 : m_timeScale;
		}
		
		GUILayout.EndHorizontal();
	}

	void ShowBody()
	{
		GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
		buttonStyle.alignment = TextAnchor.MiddleLeft;

		m_indexToShow = GUILayout.SelectionGrid(m_indexToShow, m_logNames.ToArray(), 3, buttonStyle);

		if(m_indexToShow < 0)
			return;
		
		m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

		string text = m_logContents[m_indexToShow];

		// Splits long text across several TextAreas; with m_max at 16382, 40000 characters give
		// areas of 16382, 16382 and 7236.
		for(int index = 0; index < text.Length; )
		{
			int length = m_max;
			if(index + length > text.Length)
				length = text.Length - index;
			GUILayout.TextArea(text.Substring(index, length));
			index += m_max;
		}

		GUILayout.EndScrollView();
	}
}
