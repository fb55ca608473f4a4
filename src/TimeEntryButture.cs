/*
 * Timeline button for one day. Init stores the entry and renames the object to its ID, and Start
 * sizes the button to the screen aspect and caches its child widgets. Select reports the choice to
 * the campaign controller, pulses the checkmark and restores the progress widgets to full alpha.
 */
using UnityEngine;

public class TimeEntryButton : MonoBehaviour 
{
	private TimeEntry timeEntryRef;
	UISprite m_checkMark;
	UISlider m_slider;
	UILabel m_completionLabel;
	
	void Start()
	{
		// Lerp clamps its factor: an aspect of 1.25 or below gives 0.7, about 1.777 or above gives
		// 1, and 1.5 gives 0.7 + 0.3 × 0.474 ≈ 0.84.
		float scale = Mathf.Lerp(0.7f, 1f, (Game.Instance.aspectRatio - 1.25f)/0.527f);
		gameObject.transform.localScale = new Vector3(scale,scale,1.0f); 
		FindComponents();
	}
	
	/// <summary>
	/// Caching is keyed on m_slider, so a prefab without a slider repeats the search on every call.
	/// The slider sprites start dimmed.
	/// </summary>
	void FindComponents()
	{
		// Only need to do this once	
		if (m_slider==null)
		{
			foreach(UISprite sprite in gameObject.GetAllComponentsInChildren<UISprite>())
			{
				if(sprite.name == "Checkmark")
				{
					m_checkMark = sprite;
				}
			}
			
			m_slider = gameObject.GetComponentInChildren<UISlider>();
			FadeSlider(true);
			foreach (UILabel label in gameObject.GetAllComponentsInChildren<UILabel>())
			{
				if (label.name == "CompletionLabel")
					m_completionLabel = label;
			}
		}		
	}
	void Update()
	{
	}
	
	public void Init(TimeEntry t)
	{
		timeEntryRef = t;
		name = t.ID;
	}
	
	public void Select(bool bState)
	{
		FindComponents();
		if(bState)
		{
			ControllerCampaign.Instance.SelectTimeEntry(timeEntryRef);
			// Flash up the mission this represents
			if (m_checkMark!=null)
			{
				// Begin starts a one-second alpha tween on the checkmark. Starting from 0.5 in
				// ping-pong style makes it pulse.
				TweenAlpha pingpong = UITweener.Begin<TweenAlpha>(m_checkMark.gameObject, 1.0f);
				if (pingpong!=null)
				{
					pingpong.from = 0.5f;
					
					pingpong.style = UITweener.Style.PingPong;	
				}
			}
			FadeSlider(false);
		}
		else if (m_slider!=null)
		{
			DebugOut.Log("de-selecting day");
			FadeSlider(true);
		}
	}
	
	public void FadeSlider(bool bFadeOff)
	{	
		// True sets the slider sprites and the completion label to 0.2 alpha, and false restores
		// them to 1.0.
		if (m_slider!=null)
		{
			foreach(UISprite sprite in m_slider.GetAllComponentsInChildren<UISprite>())
			{
				if( bFadeOff )
					sprite.alpha = 0.2f;
				else
					sprite.alpha = 1.0f;
			}	
			
		}
		if (m_completionLabel!=null)
		{
			if( bFadeOff )
				m_completionLabel.alpha = 0.2f;
			else
				m_completionLabel.alpha = 1.0f;
		}	
	}
	
	public TimeEntry timeEntry
	{
		get
		{
			return timeEntryRef;
		}
	}
}
