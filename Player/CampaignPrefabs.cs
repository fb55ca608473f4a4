// Player's prefabs for the campaign and the skill tree: the day and mission buttons the campaign map lists,
// and the skill buttons, trees, lists and panels the skill tree builds, from the game's own classes.
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterCampaign()
    {
        Engine.RegisterPrefab("TimeEntryButton", TimeEntryButton);
        Engine.RegisterPrefab("LevelButton", LevelButton);
        Engine.RegisterPrefab("SkillButton", SkillButton);
        Engine.RegisterPrefab("Skilltree", Skilltree);
        Engine.RegisterPrefab("SkillList", SkillList);
        Engine.RegisterPrefab("SkillPanel", SkillPanel);
        Engine.RegisterPrefab("RootSkillLabel", RootSkillLabel);
    }

    // A radio button of the campaign: its UICheckbox sends Select(bool) to the button's own script.
    private static GameObject RadioButton(string name)
    {
        GameObject go = Build.Obj(name, null);
        go.AddComponent<BoxCollider>();
        UICheckbox checkbox = go.AddComponent<UICheckbox>();
        checkbox.startsChecked = false;
        checkbox.eventReceiver = go;
        checkbox.functionName = "Select";
        return go;
    }

    // A day of the campaign: its name, how much of it is done, and the checkmark shown while it is chosen.
    private static GameObject TimeEntryButton()
    {
        GameObject go = RadioButton("TimeEntryButton");
        go.AddComponent<TimeEntryButton>();
        Build.Label("Label", go);
        Build.Label("CompletionLabel", go);
        Build.Add<UISprite>("Checkmark", go);
        return go;
    }

    // A mission on the campaign map, with the medals it has won.
    private static GameObject LevelButton()
    {
        GameObject go = RadioButton("LevelButton");
        LevelButton button = go.AddComponent<LevelButton>();
        button.backgroundImage = Build.Add<UISlicedSprite>("Background", go);
        button.checkmarkImage = Build.Add<UISprite>("Checkmark", go);
        foreach (string medal in new string[] { "FirstStrike", "Victory", "SpecialMedal" })
            Build.Add<UISprite>(medal, go);
        return go;
    }

    // A skill: pressed, it selects itself; its icon shows the skill's state; the skill tree's tutorial shows its
    // highlight on the skill to learn.
    private static GameObject SkillButton()
    {
        GameObject go = Build.Button("SkillButton", null, null, "Select");
        go.AddComponent<SkillButton>();
        Build.Add<UISlicedSprite>("Icon", go);
        Build.TutorialHighlight(go);
        return go;
    }

    // A skill and its children, with connectors between them (art only).
    private static GameObject Skilltree()
    {
        Skilltree tree = Build.Add<Skilltree>("Skilltree", null);
        tree.buttonPrefab = Engine.FindPrefab("SkillButton");
        return tree.gameObject;
    }

    // Skills without children, in a row.
    private static GameObject SkillList()
    {
        SkillList list = Build.Add<SkillList>("SkillList", null);
        list.buttonPrefab = Engine.FindPrefab("SkillButton");
        return list.gameObject;
    }

    // The scrolling panel a tree or list is put in, stretched between the screen's sides.
    private static GameObject SkillPanel()
    {
        GameObject go = Build.Obj("SkillPanel", null);
        UIPanel panel = Build.Add<UIPanel>("Panel", go);
        panel.clipRange = new Vector4(0f, 0f, 1024f, 240f);
        panel.gameObject.AddComponent<UIDraggablePanel>();
        UIStretchBetween bounds = Build.Add<UIStretchBetween>("Background", go);
        bounds.gameObject.AddComponent<UISlicedSprite>();
        Engine.KeepNull(bounds, "left", "right", "top", "bottom");
        return go;
    }

    // The name of a battle skill tree, left of its root.
    private static GameObject RootSkillLabel()
    {
        UILabel label = Build.Label("RootSkillLabel", null);
        label.lineWidth = 200;
        return label.gameObject;
    }
}
