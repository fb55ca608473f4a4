using UnityEngine;

/* A mixing group (SFX, MUSIC, SPEECH). The audio controller sets the top groups' parent volume and pitch
 * from the settings; a group that registers takes its volume from the group above it (or the audio
 * controller's group of the same name) and hands it on to the music player on its object.
 */
public class AudioGroupComponent : MonoBehaviour
{
    public string m_groupName = "";

    public float m_parentGroupVolume = 1.0f;
    public float m_parentGroupPitch = 1.0f;
    public float m_realGroupVolume = 1.0f;

    private AudioGroupComponent m_parentGroup = null;
    private BattleMusicController m_battleMusicController = null;

    public void RegisterWithGroup()
    {
        m_parentGroup = FindParentGroup();
        m_battleMusicController = GetComponent<BattleMusicController>();

        // Without a parent the group keeps its current parent values, 1 by default.
        if (m_parentGroup == null)
        {
            AudioController.Warn("AudioGroupComponent " + name + " found no " + m_groupName + " group to register with");
        }

        UpdateGroup();
    }

    // A group of a scene's own (not under the audio controller) takes its volume from the group above it, or the
    // audio controller's group of its name.
    void Start()
    {
        // Groups under the audio controller's root are skipped here; roots are compared, not
        // direct parents.
        if (AudioController.instance != null && transform.root != AudioController.instance.transform.root)
        {
            RegisterWithGroup();
        }
    }

    void Update()
    {
        UpdateGroup();
    }

    private void UpdateGroup()
    {
        if (m_parentGroup != null)
        {
            m_parentGroupVolume = m_parentGroup.m_realGroupVolume;
            // A group has no pitch of its own, and its volume is the parent's real volume
            // unchanged.
            m_parentGroupPitch = m_parentGroup.m_parentGroupPitch;
        }

        m_realGroupVolume = m_parentGroupVolume;

        if (m_battleMusicController != null)
        {
            m_battleMusicController.m_parentGroupVolume = m_realGroupVolume;
            m_battleMusicController.m_parentGroupPitch = m_parentGroupPitch;
        }
    }

    private AudioGroupComponent FindParentGroup()
    {
        // The nearest group above this object...
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            AudioGroupComponent group = t.GetComponent<AudioGroupComponent>();
            if (group != null)
            {
                return group;
            }
        }

        // ...else the audio controller's group of the same name
        if (AudioController.instance != null)
        {
            foreach (AudioGroupComponent group in AudioController.instance.GetComponentsInChildren<AudioGroupComponent>())
            {
                // Skips itself in case this group sits under the controller; the first group with
                // the same name wins.
                if (group != this && group.m_groupName == m_groupName)
                {
                    return group;
                }
            }
        }

        return null;
    }
}
