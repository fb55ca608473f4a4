/*
 * Holds a card's own copy of its definition and its upgrade dictionary. AddUpgrade stores a copy
 * keyed by the current count, then calls RemoveCombination with that upgrade's ID.
 */
using UnityEngine;
using System.Collections.Generic;

[SerializeAll]
public class CardData {
	// Current Card Definition
	
	public CardDefinition m_cardDefinition { get; private set; }
	// Information about upgrades for this card, key is an index
	public Dictionary<int, CardDefinition> m_cardUpgrades { get; private set; }

	public CardData() {
	}

	public CardData(CardDefinition def, Dictionary<int, CardDefinition> upgrades) {
		m_cardDefinition = new CardDefinition(def);
		m_cardUpgrades = upgrades;

		if (null == m_cardUpgrades)
			m_cardUpgrades = new Dictionary<int, CardDefinition>();
	}

	public void AddUpgrade(CardDefinition c) {
		m_cardUpgrades.Add(m_cardUpgrades.Count, new CardDefinition(c));
		m_cardDefinition.RemoveCombination(c.ID);
	}
}
