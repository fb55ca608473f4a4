/*
 * Places a card in a deck slot. Attach takes a target point from the slot border's sprite and
 * scale, computes a scale that fits the card image inside the border, and springs the card there.
 * When the spring ends, the ReachedDeck callback forwards to the attached card, whose Update reads
 * GetCardScale.
 */
using UnityEngine;

public class CardSlot : MonoBehaviour {

	private Card m_card;
	
	private Vector3 m_attachPosition;
	private bool m_bEndSlot;
	private bool m_bFirstSlot;
	private float m_cardScale = 1.0f;
	
	private void Start() {
		m_attachPosition = transform.localPosition;
		m_attachPosition.z = 0.0f;
	}

	private void Update() {
	
	}

	public void Attach(Card _card) {
		m_attachPosition = transform.localPosition;
		m_attachPosition.z = 0.0f;
		
		// Set attach position based on card size
		UISprite border = gameObject.GetComponentInChildren<UISprite>();
		UISprite cardSprite = _card.GetComponentInChildren<UISprite>();
		// Border thickness is the atlas sprite's outer width minus its inner width.
		float borderWidth = border.GetAtlasSprite().outer.width - border.GetAtlasSprite().inner.width;
		
		// The x offset is half the border scale minus half the thickness, plus 5 for end and first
		// slots; e.g. scale 120 and thickness 20 give 50, or 55 at an end.
		if (m_bEndSlot) {
			m_attachPosition.x -= border.transform.localScale.x * 0.5f - borderWidth * 0.5f + 5.0f;
		}
		else if (m_bFirstSlot) {
			m_attachPosition.x += border.transform.localScale.x * 0.5f - borderWidth * 0.5f + 5.0f;
		}
		else {
			m_attachPosition.x += border.transform.localScale.x * 0.5f - borderWidth * 0.5f;
		}
		
		m_attachPosition.y += border.transform.localScale.y * 0.5f;
		
		// Calculate card scale to fit into slot
		float borderInsideWidth = border.transform.localScale.x - borderWidth;
		if (cardSprite != null) {
			// E.g. an inner width of 100 for a card sprite 200 wide gives scale 0.5.
			m_cardScale = borderInsideWidth / (cardSprite.GetAtlasSprite().outer.width);
		}
		
		// Ignore z position
		Vector3 currentPosition = _card.gameObject.transform.localPosition;
		currentPosition.z = m_attachPosition.z;
		_card.gameObject.transform.localPosition = currentPosition;
		
		SpringPosition sp = SpringPosition.Begin(_card.gameObject, m_attachPosition, 5.0f);
		sp.eventReceiver = this.gameObject;
		// The spring calls ReachedDeck below when it finishes, which forwards to m_card.
		sp.callWhenFinished = "ReachedDeck";
		
		m_card = _card;
		m_card.Collect();
	}

	public float GetCardScale() {
		return m_cardScale;
	}

	public void ReachedDeck() {
		card.ReachedDeck();
	}

	public Card card {
		get { return m_card; }
		set { m_card = value; }
	}

	public Vector3 attachPosition {
		get { return m_attachPosition; }
	}

	public void SetEndSlot(bool b) {
		m_bEndSlot = b;
	}

	public void SetFirstSlot(bool b){
		m_bFirstSlot = b;
	}
}
