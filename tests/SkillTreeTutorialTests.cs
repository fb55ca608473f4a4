// The skill tree's own tutorials (Day 3 and Day 5), played from Player as a player would: the campaign sends a
// profile that lacks the day's skill to the skill tree, whose tutorial boxes lead it to learn that skill.
using System.Text.RegularExpressions;
using Xunit;

public class SkillTreeTutorialTests
{
    // Whether the object on the screen shows its tutorial highlight (the TutorialHighlight sprite right under it).
    private static bool Lit(string screen, string name)
    {
        // Captures the object's indentation, then lazily passes lines indented at least two spaces
        // deeper. It needs a TutorialHighlight line exactly two spaces deeper before any line at
        // the object's own depth or shallower.
        return Regex.IsMatch(screen, "\\n( *)" + name + "[^\\n]*(\\n\\1  [^\\n]*)*?\\n\\1  TutorialHighlight\\n");
    }

    // Day 3 open (Day 2 won, 2000 XP: two skill points), Frag Grenades not learnt: the tutorial's boxes read on with
    // Continue; only the highlighted skill opens, is learnt with a point, and the tutorial ends; Back leads to
    // the campaign, where a Day 3 mission starts.
    [Fact]
    public void TheDay3SkillTutorialLearnsItsSkillAndLeadsToDay3()
    {
        string output = PlayerRun.Run("click CampaignButton; frames 40; show PanelTutorial; click SkillButtonDA_SKILL_GrenadeFrag; "
            + "click TutorialContinueButton; show PanelTutorial; click TutorialContinueButton; show SkillsWindow; "
            + "click SkillButtonDA_SKILL_UpgradeResource; click SkillButtonDA_SKILL_GrenadeFrag; frames 2; show LearnButton; click LearnButton; frames 2; "
            + "show SkillsWindow; show PanelTutorial; click ReturnButton; click TutorialContinueButton; frames 2; click ReturnButton; "
            + "frames 40; click Day3; click Tutorial4; click FightButton; frames 30",
            Start.Won("DarkAngels", new string[] { "Tutorial1", "Tutorial5" }, 2000));

        Assert.Contains("Loading scene SCENE_SKILL_TREE", PlayerRun.Section(output, "frames 40"));
        // boxes[0] is the output before the first show, and boxes[1..3] follow the first to third
        // shows of PanelTutorial.
        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("PlainBoxPanel\n    TutorialText \"This is the skill tree.", boxes[1]);
        Assert.Contains("TutorialContinueButton <button_active>", boxes[1]);
        // This click comes while the first box is open, so the Skill Window must stay shut.
        Assert.DoesNotContain("Skill Window", PlayerRun.Section(output, "click SkillButtonDA_SKILL_GrenadeFrag"));
        Assert.Contains("SkillPointPanel\n    TutorialText \"You have skill points to spend.", boxes[2]);
        string tree = PlayerRun.Section(output, "show SkillsWindow");
        Assert.Contains("SkillPoints \"2\"", tree);
        Assert.Contains("SkillButtonDA_SKILL_GrenadeFrag\n              Icon <skill_da_grenade_frag_available>\n              TutorialHighlight\n", tree);
        // The lookahead checks that the skill the tutorial does not ask for carries no highlight.
        Assert.Matches("SkillButtonDA_SKILL_UpgradeResource\n +Icon <skill_da_upgrade_resource_available>\n(?! +TutorialHighlight)", tree);
        Assert.False(Lit(tree, "BattleSkillsButton") || Lit(tree, "HeroSkillsButton"), "a tab is lit: " + tree);
        Assert.True(Lit(PlayerRun.Section(output, "show LearnButton"), "LearnButton"), "Learn is not lit");
        // Clicking the unhighlighted skill must not open its window.
        Assert.DoesNotContain("Skill Window", PlayerRun.Section(output, "click SkillButtonDA_SKILL_UpgradeResource"));
        Assert.Contains("LearnSkill | Frag Grenades", PlayerRun.Section(output, "click LearnButton"));
        string learnt = PlayerRun.After(output, "show SkillsWindow");
        Assert.Contains("Icon <skill_da_grenade_frag_learnt>\n            SkillButton", learnt);
        Assert.Contains("SkillPoints \"1\"", learnt);
        Assert.Contains("PlainBoxPanel\n    TutorialText \"Skill learnt!", boxes[3]);
        // Section gives the first ReturnButton, which must only close the box. After gives the
        // last, which must load the campaign.
        Assert.DoesNotContain("Loading scene", PlayerRun.Section(output, "click ReturnButton"));
        Assert.Contains("Loading scene SCENE_CAMPAIGN", PlayerRun.After(output, "click ReturnButton"));
        Assert.Contains("Started Level: Tutorial4 | Single Player - DarkAngels", PlayerRun.After(output, "click FightButton"));
    }

    // Day 5: the tutorial lights both tabs while its box tells of them, the Hero skills tab while its box asks for it
    // (the Dark Angels' Ravenwing is a hero skill), and the Learn button while the box asks to learn; the Orks' battle
    // skills hold a skill sold separately (the Stormboyz' rokkit) that the tree must build without, as it builds the
    // Weirdboy Tower the tutorial asks for.
    [Theory]
    [InlineData("Orks", "O_SKILL_Gretchin", "", "O_SKILL_WeirdboyTower", "Weirdboy Tower")]
    [InlineData("DarkAngels", "DA_SKILL_GrenadeFrag", "click HeroSkillsButton; ", "DA_SKILL_Ravenwing", "Ravenwing")]
    public void TheDay5SkillTutorialLightsWhatItsBoxesAskForAndLearnsItsSkill(string faction, string day3Skill, string tab, string skill, string name)
    {
        // As in Start.ToBattle, only the Orks are chosen first, through a new account; the other
        // faction starts as it is.
        string output = PlayerRun.Run((faction == "Orks" ? Start.Choose("Orks") : "") + "click CampaignButton; frames 40; show SkillsWindow; "
            + "click TutorialContinueButton; click TutorialContinueButton; frames 2; show SkillsWindow; " + tab + "click SkillButton" + skill
            + "; frames 2; show SkillsWindow; click LearnButton; frames 2; show SkillPoints; click TutorialContinueButton; frames 2; "
            + "click ReturnButton; frames 40; show Day5",
            Start.Won(faction, new string[] { "Tutorial1", "Tutorial5", "Tutorial4", "Tutorial8" }, 2000, day3Skill));

        Assert.DoesNotContain("Exception", output);
        // windows[1] is the view while the box tells of the tabs, windows[2] after Continue, and
        // windows[3] after the skill is clicked.
        string[] windows = output.Split("> show SkillsWindow");
        Assert.True(Lit(windows[1], "BattleSkillsButton") && Lit(windows[1], "HeroSkillsButton"), "the tabs are not lit: " + windows[1]);
        Assert.False(Lit(windows[2], "BattleSkillsButton"));
        // An empty tab means the skill sits on the tab already open. Then the skill is lit and the
        // Hero tab is not; otherwise the Hero tab is lit.
        Assert.Equal(tab != "", Lit(windows[2], "HeroSkillsButton"));
        Assert.Equal(tab == "", Lit(windows[2], "SkillButton" + skill));
        Assert.True(Lit(windows[3], "LearnButton"), "Learn is not lit: " + windows[3]);
        Assert.False(Lit(windows[3], "BattleSkillsButton") || Lit(windows[3], "HeroSkillsButton"));
        Assert.Contains("LearnSkill | " + name, PlayerRun.Section(output, "click LearnButton"));
        Assert.Contains("SkillPoints \"1\"", PlayerRun.After(output, "show SkillPoints"));
        Assert.Contains("Label \"Day 5\"", PlayerRun.After(output, "show Day5"));
    }
}
