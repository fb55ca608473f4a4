/*
 * Shows a conversation one line at a time in a portrait-and-text box and keeps that box sized to
 * the screen. TriggerConversation activates the dialog, starts a radio-static sound and shows the
 * first line. Each OnTouch then shows the next line, and running past the last line, or calling
 * Skip, hides the dialog and stops the sound. Update calls ReCalcSize every frame to fit the
 * stretches, collider and text clip area to the width left beside the portrait, which Start
 * measures once.
 */
using UnityEngine;

public class ConversationDialog : MonoBehaviour
{
public UISprite m_portrait;
public UIPanel m_portraitPanel;
public UILabel m_dialogueText;
public UIPanel m_textPanel;
public UIPanel m_colliderPanel;
public GameObject m_portraitAnchor;
public UISprite m_portraitBorder;
public UISprite m_textBorder;
public UIStretch m_bgFillStretch;

/// <summary>
/// Last portrait-plus-text width used to place the portrait anchor; the anchor moves only when that
/// width changes.
/// </summary>
float m_lastWidth;
BoxCollider m_boxCollider;
Conversation m_conversation;
int m_dialogueLineIdx;
/// <summary>
/// Portrait width in pixels, measured once in Start and treated as fixed.
/// </summary>
int m_fixedWidthPortrait;
UIRoot m_root;
UIStretch[] m_stretches;

public void TriggerConversation(Conversation conv)
{
	NGUITools.SetActive( gameObject, true );
	m_conversation = conv;
	m_dialogueLineIdx = 0;
	ProcessNextLine();
	AudioController.PlayEvent( "SFX_RADIO_STATIC" );
}

void ProcessNextLine()
{
	if ( m_conversation != null )
	{
		// Null means no conversation, so touches between conversations do nothing.
		if( m_dialogueLineIdx < m_conversation.lines.Count )
		{
			TextLine line = m_conversation.lines[ m_dialogueLineIdx ];
			m_dialogueText.text = line.textID;
			m_portrait.spriteName = line.portraitSpriteID;
			m_dialogueLineIdx++;

			if( m_textPanel != null )
			{
				// The text panel is scrolled back to its start for each new line.
				UIDraggablePanel draggablePanel = m_textPanel.GetComponent<UIDraggablePanel>();
				draggablePanel.ResetPosition();
			}
		}
		else
		{
			m_conversation = null;
			NGUITools.SetActive( gameObject, false );
			AudioController.StopEvent( "SFX_RADIO_STATIC" );
		}
	}
}

public bool bConversationInProgress
{
	get
	{
		return m_conversation != null;
	}
}

public void OnDisable()
{
	AudioController.StopEvent( "SFX_RADIO_STATIC" );
}

public void OnTouch()
{
	ProcessNextLine();
}

public void Skip()
{
	m_conversation = null;
	NGUITools.SetActive( gameObject, false );
	AudioController.StopEvent( "SFX_RADIO_STATIC" );
}

void ReCalcSize()
{
	// Share of the screen width left after the portrait. For example, 1000 pixels with a 200-pixel
	// portrait gives 0.8, and the background fill gets 0.75.
	float percentTaken = ( (float)Screen.width - m_fixedWidthPortrait ) / Screen.width;
	if( m_colliderPanel != null )
	{
		foreach(UIStretch stretch in m_stretches)
		{
			stretch.relativeSize.x = percentTaken;
			if( stretch == m_bgFillStretch)
			{
				//cheating bit
				m_bgFillStretch.relativeSize.x -= 0.05f;
			}
		}
		
		float colliderX = NGUIMath.CalculateRelativeWidgetBounds( m_root.transform, m_colliderPanel.transform).extents.x * 2f / m_root.pixelSizeAdjustment;
		bool doReset = false;

		if( m_boxCollider != null )
		{
			// The collider is set to 0.8 of the measured width and its center is moved by half the
			// change, which keeps its left edge still. For example, 500 shrinking to 400 gives
			// diff 50, and c - 50 - 200 equals the old c - 250.
			float originalX = m_boxCollider.size.x;
			float newX = colliderX * m_root.pixelSizeAdjustment * 0.8f; //cheating bit - using a smaller ratio as the box collider is too big
			m_boxCollider.size = new Vector3( newX, m_boxCollider.size.y, m_boxCollider.size.z);
			float diff = (originalX - newX) / 2f;
			doReset = diff > 0;
			m_boxCollider.center = new Vector3( m_boxCollider.center.x - diff, m_boxCollider.center.y, m_boxCollider.center.z );
		}

		if(m_textPanel != null)
		{
			// The clip range gets the same width and left-edge shift, and the label wraps at that
			// width. The text scroll is reset only when the collider or clip area shrank.
			float originalX = m_textPanel.clipRange.z;
			float newX = colliderX * m_root.pixelSizeAdjustment * 0.8f;
			float diff = (originalX - newX) / 2f;
			float newPosX = m_textPanel.clipRange.x - diff;
			m_textPanel.clipRange = new Vector4( newPosX, m_textPanel.clipRange.y, newX, m_textPanel.clipRange.w );
			m_dialogueText.lineWidth = (int)newX;
			doReset = doReset || diff > 0;

			if(doReset)
			{
				UIDraggablePanel draggablePanel = m_textPanel.GetComponent<UIDraggablePanel>();
				draggablePanel.ResetPosition();
			}
		}
	}

	// The portrait anchor is placed 30 units in from the left edge of the combined width.
	if(fullWidth != m_lastWidth)
	{
		m_lastWidth =  fullWidth;
		m_portraitAnchor.transform.localPosition = new Vector3(-m_lastWidth / 2 + 30f, m_portraitAnchor.transform.position.y, m_portraitAnchor.transform.position.z);
	}
}

float fullWidth
{
	get
	{
		return m_portraitBorder.transform.localScale.x + m_textBorder.transform.localScale.x;
	}
}

public void Update()
{
	ReCalcSize();
}

public void Start()
{
	m_root = NGUITools.FindInParents<UIRoot>(this.gameObject);
	m_fixedWidthPortrait = (int)(NGUIMath.CalculateRelativeWidgetBounds(m_root.transform, m_portraitPanel.transform).extents.x * 2f / m_root.pixelSizeAdjustment);

	//updatespeed of stretch is tied to if they get updated when the object is active
	if(m_colliderPanel != null)
	{
		// Stretches and collider are cached only when a collider panel is assigned, which is also
		// the condition ReCalcSize checks before using them.
		m_stretches = m_colliderPanel.GetComponentsInChildren<UIStretch>();
		m_boxCollider = m_colliderPanel.GetComponentInChildren<BoxCollider>();
	}

}
}
