// Stand-in for UIAtlas (NGUI 2.x): a named list of sprites and their material. An atlas with no sprite list
// stands in for art that is missing here: it answers every sprite name with a blank one-pixel sprite.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name = "";
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
        public Rect inner = new Rect(0f, 0f, 1f, 1f);
    }

    public Material spriteMaterial;
    public List<Sprite> spriteList = new List<Sprite>();

    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        if (spriteList.Count == 0)
            return new Sprite { name = name };
        return spriteList.Find(s => s.name == name);
    }
}
