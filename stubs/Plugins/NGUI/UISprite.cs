// Stand-in for UISprite (NGUI 2.x, with the studio's addition): a widget showing one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName = "";

    // The studio's addition: make the sprite pixel perfect again after a theme change.
    public bool m_pixelPerfectReTheme;

    public UIAtlas.Sprite GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(spriteName) : null;
    }

    // Sizes the sprite to its pixels, when the atlas holds the sprite's art.
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (atlas == null || !atlas.spriteList.Exists(s => s.name == spriteName))
            return;
        Rect outer = atlas.GetSprite(spriteName).outer;
        transform.localScale = new Vector3(outer.width, outer.height, transform.localScale.z);
    }
}
