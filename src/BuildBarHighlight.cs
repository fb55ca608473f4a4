/*
 * Makes the sprites of the left side's first build bar pulse while this component is enabled.
 * OnEnable fetches that bar from ControllerBattlefield and caches its child sprites, Update fades
 * them every frame, and OnDisable restores full opacity and drops the cache.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildBarHighlight : MonoBehaviour
{
    UISlider m_buildBar;
    UISprite[] m_sprites;

    void Update()
    {
        if(m_sprites != null)
        {   
            float time = Time.realtimeSinceStartup % 360f;
            time = Mathf.Sin(time);

            foreach(UISprite sprite in m_sprites)
            {
                // Lerp clamps its factor to 0..1, so alpha follows the positive half of the sine
                // and stays at 0 while the sine is negative.
                sprite.alpha = Mathf.Lerp(0.0f, 1.0f, time);
            }            
        }
    }
    void OnEnable()
    {
        if(ControllerBattlefield.Instance != null)
        {
            List<UISlider> bars = ControllerBattlefield.Instance.GetBuildBars(PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT);

            if(bars.Count > 0)
            {
                m_buildBar = bars[0];

                if(m_buildBar != null)
                {
                    m_sprites = m_buildBar.GetComponentsInChildren<UISprite>();
                }
            }
        }
    }

    void OnDisable()
    {   
        if(m_sprites != null)
        {
            foreach(UISprite sprite in m_sprites)
            {
                sprite.alpha = 1.0f;
            }        
        }

        m_buildBar = null;
        m_sprites = null;
    }
}
