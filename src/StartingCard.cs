/*
 * Names one card a level starts with, plus upgrade card IDs, and turns them into CardData by
 * looking each ID up in a faction.
 */
using System.Collections.Generic;

public class StartingCard
{
    /// <summary>
    /// Copies the upgrade IDs into a new list, so the copy's upgrades can change without affecting
    /// the template.
    /// </summary>
    public StartingCard(StartingCard template)
    {
        cardID = template.cardID;
        cardUpgrades = new List<string>();
        for(int i = 0; i < template.cardUpgrades.Count; ++i)
        {
            cardUpgrades.Add(template.cardUpgrades[i]);
        }
    }

    public StartingCard(string _cardID, List<string> _cardUpgrades)
    {
        cardID = _cardID;
        cardUpgrades = _cardUpgrades;
    }

    /// <summary>
    /// Keys the upgrades by their position in cardUpgrades; for example, ["U1","U2"] gives {0: U1's
    /// definition, 1: U2's definition}. An unknown ID leaves a null definition.
    /// </summary>
    public CardData GetCard(Faction f)
    {
        Dictionary<int, CardDefinition> upgrades = new Dictionary<int, CardDefinition>();
        for(int i = 0; i < cardUpgrades.Count; i++)
        {
            upgrades.Add(i, f.GetCardDefinition(cardUpgrades[i]));
        }
        return new CardData(f.GetCardDefinition(cardID), upgrades);
    }

    public string cardID { get; private set; }
    public List<string> cardUpgrades { get; private set; }
}
