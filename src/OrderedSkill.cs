/*
 * Models one node of a skill tree in which a skill may have several parents, so a single node can
 * be shared by more than one branch. Learning a skill marks it learnt and makes each locked child
 * available once all of that child's parents are learnt, then saves. The bChanged flag marks nodes
 * whose state was touched. HasDLC decides whether FindID lookups may return a node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrderedSkill
{
    /// <summary>
    /// A global switch that makes every DLC tag count as owned, for skills and factions alike.
    /// </summary>
    public static bool DLC_ENABLED = false;

    public enum SkillState
    {
        SKILL_LOCKED = 0,
        SKILL_AVAILABLE = 1,
        SKILL_LEARNT = 2,
        SKILL_STATE = 3
    }

    /// <summary>
    /// Set to true on creation and by every state change in this class; nothing here clears it.
    /// </summary>
    public bool bChanged;

    public OrderedSkill()
    {
        parents = new List<OrderedSkill>();
        children = new List<OrderedSkill>();
        bChanged = true;
    }
    public OrderedSkill(string _ID, string _name, Vector2 _pos,  string _spriteName, string _skillDesc, string _hintImageL, string _hintImageR, bool _bDefaultSkill, bool _bMultiplayerSkill, string _DLC, string _previewMdl)
    {
        ID = _ID;
        name = StringDB.Get(_name);
        pos = _pos;
        spriteName = _spriteName;
        skillDesc = _skillDesc;
        hintImageL = _hintImageL;
        hintImageR = _hintImageR;
        bDefaultSkill = _bDefaultSkill;
        bMultiplayerSkill = _bMultiplayerSkill;
        DLC = _DLC;
        previewMdl = _previewMdl;

        parents = new List<OrderedSkill>();
        children = new List<OrderedSkill>();

        bChanged = true;
    }

    /// <summary>
    /// Skips duplicates, so repeated linking does not add the same parent twice.
    /// </summary>
    private void AddParent(OrderedSkill _skill)
    {
        if (!parents.Contains(_skill))
        {
            parents.Add(_skill);
        }
    }
    /// <summary>
    /// Before linking, searches the whole tree from the root for a node with the same ID and links
    /// that node instead, so a skill reached from two parents is one shared node. For example, with
    /// A→C already present, B.AddChild(new C) links the existing C, whose parents become A and B.
    /// The search applies the DLC check, so a node hidden by DLC is not found and the new one is
    /// added.
    /// </summary>
    public void AddChild(OrderedSkill _skill)
    {
        if (!children.Contains(_skill))
        {
            OrderedSkill existingChild = GetRoot().FindID(_skill.ID);
            if (existingChild != null)
            {
                children.Add(existingChild);
                existingChild.AddParent(this);
            }
            else
            {
                children.Add(_skill);
                _skill.AddParent(this);
            }
        }
    }

    /// <summary>
    /// Follows only the first parent at each step, so a shared node still reaches the top of its
    /// tree.
    /// </summary>
    public OrderedSkill GetRoot()
    {
        if (parents.Count > 0)
        {
            return parents[0].GetRoot();
        }

        return this;
    }
    /// <summary>
    /// Depth-first search in child order; shared nodes are visited once for each parent. A matching
    /// node whose DLC is not owned is skipped and the search goes on into its children.
    /// </summary>
    public OrderedSkill FindID(string _ID, bool careAboutDLC = true)
    {
        if (ID == _ID)
        {
            if (!careAboutDLC || HasDLC())
                return this;
        }

        for (int i = 0; i < children.Count; i++)
        {
            OrderedSkill returnedSkill = children[i].FindID(_ID, careAboutDLC);
            if (returnedSkill != null)
                return returnedSkill;
        }

        return null;
    }

    public bool HasDLC()
    {
        if (String.IsNullOrEmpty(DLC) || OrderedSkill.DLC_ENABLED)
            return true;

        if (Game.DLC_AQUIRED.Contains(DLC))
            return true;

        return false;
    }

    /// <summary>
    /// Copies every field, including state and bChanged, onto newSkill. It then builds a node for
    /// each child, links it through AddChild, and recurses. Parent links come only from AddChild,
    /// so the copied root has no parents.
    /// </summary>
    public static void DeepCopySkills(ref OrderedSkill newSkill, OrderedSkill original)
    {
        newSkill.ID = original.ID;
        newSkill.name = original.name;
        newSkill.spriteName = original.spriteName;
        newSkill.skillDesc = original.skillDesc;
        newSkill.bDefaultSkill = original.bDefaultSkill;
        newSkill.bMultiplayerSkill = original.bMultiplayerSkill;
        newSkill.hintImageL = original.hintImageL;
        newSkill.hintImageR = original.hintImageR;
        newSkill.pos = original.pos;
        newSkill.currentState = original.currentState;
        newSkill.bChanged = original.bChanged;
        newSkill.DLC = original.DLC;
        newSkill.previewMdl = original.previewMdl;

        for(int i = 0; i < original.children.Count; i++)
        {
            // The values passed here are overwritten by the recursive call below, which also
            // copies the child's state.
            OrderedSkill newChild = new OrderedSkill(original.children[i].ID, original.children[i].name, original.children[i].pos, original.children[i].spriteName, original.children[i].skillDesc, original.children[i].hintImageL, original.children[i].hintImageR,
                original.children[i].bDefaultSkill, original.children[i].bMultiplayerSkill, original.children[i].DLC, original.children[i].previewMdl);
            newSkill.AddChild(newChild);
            DeepCopySkills(ref newChild, original.children[i]);
        }
    }

    public void SetAvailable()
    {
        currentState = SkillState.SKILL_AVAILABLE;
        bChanged = true;
    }

    /// <summary>
    /// Marks the skill learnt and unlocks children whose parents are now all learnt; it saves
    /// unless shouldSave is false or no file controller exists.
    /// </summary>
    public void Learn(bool shouldSave = true)
    {
        currentState = SkillState.SKILL_LEARNT;

        for(int i = 0; i < children.Count; i++)
        {
            if (children[i].currentState == SkillState.SKILL_LOCKED)
            {
                bool availableToLearn = true;
                // A child becomes available only when every parent is learnt; for example, with
                // parent A learnt and parent B merely available, it stays locked until B is
                // learnt.
                for (int j = 0; j < children[i].parents.Count; j++)
                {
                    if (children[i].parents[j].currentState != SkillState.SKILL_LEARNT)
                    {
                        availableToLearn = false;
                    }
                }

                if (availableToLearn)
                {
                    children[i].currentState = SkillState.SKILL_AVAILABLE;
                    children[i].bChanged = true;
                }
            }
        }
        bChanged = true;
        if(Game.Instance.fileController != null && shouldSave)
            Game.Instance.fileController.SaveData();
    }

    /// <summary>
    /// Learns the whole subtree directly, without the all-parents check and without saving.
    /// </summary>
    public void DebugLearnRecursive()
    {
        currentState = SkillState.SKILL_LEARNT;
        for (int i = 0; i < children.Count; i++)
        {
            children[i].DebugLearnRecursive();
        }

        bChanged = true;
    }

    /// <summary>
    /// Returns this skill to available and relocks only its direct children; grandchildren keep
    /// their state. It saves only when a profile is loaded.
    /// </summary>
    public void UnLearn()
    {
        currentState = SkillState.SKILL_AVAILABLE;
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i].currentState != SkillState.SKILL_LOCKED)
            {
                children[i].currentState = SkillState.SKILL_LOCKED;
                children[i].bChanged = true;
            }
        }
        bChanged = true;
        if (Game.Instance.fileController.currentProfile != null)
        {
            Game.Instance.fileController.SaveData();
        }
    }

    public void SetPos(Vector2 _pos)
    {
        pos = _pos;
    }

    public void SetPreviewMdl(string newModel)
    {
        previewMdl = newModel;
    }

    public string ID { get; private set; }
    public string name { get; private set; }
    public Vector2 pos { get; private set; }
    public string spriteName { get; private set; }
    public string previewMdl { get; private set; }
    public string skillDesc { get; private set; }
    public string hintImageL { get; private set; }
    public string hintImageR { get; private set; }
    public string DLC { get; private set; }
    public bool bDefaultSkill { get; private set; }
    public bool bMultiplayerSkill { get; private set; }

    /// <summary>
    /// New nodes start at SKILL_LOCKED, the enum's zero value.
    /// </summary>
    public SkillState currentState { get; private set; }
    public List<OrderedSkill> parents { get; private set; }
    public List<OrderedSkill> children { get; private set; }


}
