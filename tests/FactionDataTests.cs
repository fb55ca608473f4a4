// The game's faction data (src/Resources/InitialFactions.xml) as FactionManager reads it when the boot scene starts.
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class FactionDataTests
{
    [Fact]
    public void FactionManagerMakesEveryFactionInTheData()
    {
        TextAsset text = (TextAsset)Resources.Load("InitialFactions");
        Assert.NotNull(text);

        // Another test may already have made the singleton; it is then used as is, with the text
        // file it was given.
        FactionManager manager = FactionManager.Instance;
        if (manager == null)
        {
            // As the boot scene: the text asset is set before the object comes alive and Awake runs.
            GameObject go = new GameObject("FactionManager");
            // Unity runs Awake inside AddComponent on an active object, so the object is made
            // inactive first.
            go.SetActive(false);
            manager = go.AddComponent<FactionManager>();
            manager.textFile = text;
            go.SetActive(true);
        }

        XmlDocument xml = new XmlDocument();
        xml.LoadXml(text.text);
        XmlNodeList factionElements = xml.DocumentElement.SelectNodes("faction");
        Assert.Equal(factionElements.Count, manager.GetFactionNo());

        foreach (XmlElement element in factionElements)
        {
            string id = element.GetAttribute("ID");
            Faction faction = manager.CreateFaction(id);
            Assert.NotNull(faction);
            Assert.Equal(id, faction.DerivedFactionID);

            // A DLC faction is its base faction under another name, and stays locked until bought.
            string basedOn = ((XmlElement)element.SelectSingleNode("factionDetails")).GetAttribute("basedOn");
            if (basedOn != string.Empty)
            {
                Assert.Equal(basedOn, faction.FactionID);
                Assert.False(faction.HasDLC());
                // A DLC faction's content is its base faction's, so the counts below are checked
                // only on base factions.
                continue;
            }

            // skills//skill counts skills at any depth, so every node of each tree is summed. A
            // root with two children, one of them with a child of its own, counts 4.
            Assert.Equal(element.SelectNodes("skills//skill").Count, faction.battlefieldSkills.Concat(faction.commandSkills).Sum(CountSkills));
            Assert.Equal(element.SelectNodes("commands/command").Count, faction.commands.Count);
            Assert.Equal(element.SelectNodes("levels/TimeEntry").Count, faction.timeEntries.Count);
            Assert.Equal(element.SelectNodes("levels/TimeEntry/level").Count, faction.timeEntries.Sum(t => t.levels.Count));
            Assert.Equal(element.SelectNodes("textData/Conversation").Count, faction.conversations.Count);
            Assert.Equal(element.SelectNodes("units/unit").Count, faction.unitDefinitions.Count);
            Assert.Equal(element.SelectNodes("weapons/weapon").Count, faction.weapons.Count);
            Assert.Equal(element.SelectNodes("cards/card").Count, faction.cardDefinitions.Count);
            Assert.Equal(element.SelectNodes("AI/AIDefinition").Count, faction.aiDefinitions.Count);
            Assert.Equal(element.SelectNodes("MultiplayerTitles/mptitle").Count, faction.factionTitles.Count);

            // What the data names must be there: the wall, each level's AI and cards, each command's and AI's
            // skills, the AI's wave cards, each unit card's prefabs.
            Assert.NotNull(faction.GetUnitDefinition("Wall"));
            foreach (Level level in faction.timeEntries.SelectMany(t => t.levels))
            {
                // A level's AI can belong to another faction, so it is looked up in the faction
                // the level names.
                Assert.NotNull(manager.CreateFaction(level.aiFaction).getAI(level.aiDefinition));
                Assert.All(level.startingCards, c => Assert.NotNull(faction.GetCardDefinition(c.cardID)));
            }
            foreach (AIDefinition ai in faction.aiDefinitions)
            {
                Assert.All(ai.skills, s => Assert.NotNull(faction.GetSkill(s)));
                Assert.All(ai.unitWaves.SelectMany(w => w.units), u => Assert.NotNull(faction.GetCardDefinition(u.cardID)));
            }
            foreach (Command command in faction.commands)
            {
                // GetSkill keeps the DLC gate: a command sold separately has its skill found only this way.
                Assert.NotNull(faction.GetSkill(command.requiredSkill)
                    ?? faction.commandSkills.Select(s => s.FindID(command.requiredSkill, false)).FirstOrDefault(s => s != null));
            }
            foreach (CardDefinition card in faction.cardDefinitions.Where(c => c.actionType == CardDefinition.CardActionType.LANE_UNIT))
            {
                Assert.NotEmpty(card.spawnableObjects);
            }
        }
    }

    /// <summary>
    /// A skill and all its descendants.
    /// </summary>
    private static int CountSkills(OrderedSkill skill)
    {
        return 1 + skill.children.Sum(CountSkills);
    }
}
