// The skill tree's own tutorials (Day 3 and Day 5), played from Player as a player would: the campaign sends a
// profile that lacks the day's skill to the skill tree, whose tutorial boxes lead it to learn that skill.
using Xunit;

public class SkillTreeTutorialTests
{
    // Day 3 open (Day 2 won, 2000 XP: two skill points), Frag Grenades not learnt: the tutorial's boxes read on with
    // Continue; only the highlighted skill opens, is learnt with a point, and the tutorial ends; Back leads to
    // the campaign, where a Day 3 mission starts.
    [Fact]
    public void TheDay3SkillTutorialLearnsItsSkillAndLeadsToDay3()
    {
        string output = PlayerRun.Run("click CampaignButton; frames 40; show PanelTutorial; click SkillButtonDA_SKILL_GrenadeFrag; "
            + "click TutorialContinueButton; show PanelTutorial; click TutorialContinueButton; show SkillsWindow; "
            + "click SkillButtonDA_SKILL_UpgradeResource; click SkillButtonDA_SKILL_GrenadeFrag; click LearnButton; frames 2; "
            + "show SkillsWindow; show PanelTutorial; click ReturnButton; click TutorialContinueButton; frames 2; click ReturnButton; "
            + "frames 40; click Day3; click Tutorial4; click FightButton; frames 30",
            Start.Won("DarkAngels", new string[] { "Tutorial1", "Tutorial5" }, 2000));

        Assert.Contains("Loading scene SCENE_SKILL_TREE", PlayerRun.Section(output, "frames 40"));
        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("PlainBoxPanel\n    TutorialText \"This is the skill tree.", boxes[1]);
        Assert.Contains("TutorialContinueButton <button_active>", boxes[1]);
        Assert.DoesNotContain("Skill Window", PlayerRun.Section(output, "click SkillButtonDA_SKILL_GrenadeFrag"));
        Assert.Contains("SkillPointPanel\n    TutorialText \"You have skill points to spend.", boxes[2]);
        string tree = PlayerRun.Section(output, "show SkillsWindow");
        Assert.Contains("SkillPoints \"2\"", tree);
        Assert.Contains("SkillButtonDA_SKILL_GrenadeFrag\n              Icon <skill_da_grenade_frag_available>\n              TutorialHighlight\n", tree);
        Assert.Matches("SkillButtonDA_SKILL_UpgradeResource\n +Icon <skill_da_upgrade_resource_available>\n(?! +TutorialHighlight)", tree);
        Assert.DoesNotContain("Skill Window", PlayerRun.Section(output, "click SkillButtonDA_SKILL_UpgradeResource"));
        Assert.Contains("LearnSkill | Frag Grenades", PlayerRun.Section(output, "click LearnButton"));
        string learnt = PlayerRun.After(output, "show SkillsWindow");
        Assert.Contains("Icon <skill_da_grenade_frag_learnt>\n            SkillButton", learnt);
        Assert.Contains("SkillPoints \"1\"", learnt);
        Assert.Contains("PlainBoxPanel\n    TutorialText \"Skill learnt!", boxes[3]);
        Assert.DoesNotContain("Loading scene", PlayerRun.Section(output, "click ReturnButton"));
        Assert.Contains("Loading scene SCENE_CAMPAIGN", PlayerRun.After(output, "click ReturnButton"));
        Assert.Contains("Started Level: Tutorial4 | Single Player - DarkAngels", PlayerRun.After(output, "click FightButton"));
    }

    // Day 5 for the Orks: their battle skills hold a skill sold separately (the Stormboyz' rokkit) that the tree
    // must build without, as it builds the Weirdboy Tower the tutorial asks for.
    [Fact]
    public void TheOrksDay5SkillTutorialLearnsTheWeirdboyTower()
    {
        string output = PlayerRun.Run(Start.Choose("Orks") + "click CampaignButton; frames 40; click TutorialContinueButton; "
            + "click TutorialContinueButton; show BattleSkillsPanel; click SkillButtonO_SKILL_WeirdboyTower; click LearnButton; frames 2; "
            + "show SkillPoints; click TutorialContinueButton; frames 2; click ReturnButton; frames 40; show Day5",
            Start.Won("Orks", new string[] { "Tutorial1", "Tutorial5", "Tutorial4", "Tutorial8" }, 2000, "O_SKILL_Gretchin"));

        Assert.DoesNotContain("Exception", output);
        Assert.Contains("SkillButtonO_SKILL_WeirdboyTower\n          Icon <skill_o_weirdboy_tower_available>\n          TutorialHighlight\n",
            PlayerRun.After(output, "show BattleSkillsPanel"));
        Assert.Contains("LearnSkill | Weirdboy Tower", PlayerRun.Section(output, "click LearnButton"));
        Assert.Contains("SkillPoints \"1\"", PlayerRun.After(output, "show SkillPoints"));
        Assert.Contains("Label \"Day 5\"", PlayerRun.After(output, "show Day5"));
    }
}
