// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimatorOverrideController
// and AnimationClip (Unity engine): the animator holds its parameters and each layer's current state (set by
// Play or CrossFade); it has no clips, so no state changes by itself and nothing moves.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController m_controller;
        private Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set { m_controller = value; }
        }

        // The clip that replaces the controller's clip of that name.
        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                return m_clips.TryGetValue(name, out clip) ? clip : null;
            }
            set { m_clips[name] = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        private int m_nameHash;
        private float m_normalizedTime;

        internal AnimatorStateInfo(int nameHash, float normalizedTime)
        {
            m_nameHash = nameHash;
            m_normalizedTime = normalizedTime;
        }

        public int nameHash { get { return m_nameHash; } }
        public float normalizedTime { get { return m_normalizedTime; } }
    }

    public class Animator : Behaviour
    {
        private Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        private Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private Dictionary<int, AnimatorStateInfo> m_states = new Dictionary<int, AnimatorStateInfo>();
        private RuntimeAnimatorController m_controller;
        private float m_speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set { m_controller = value; }
        }

        public float speed
        {
            get { return m_speed; }
            // Only stored: nothing plays here, so the speed changes nothing.
            set { m_speed = value; }
        }

        // Unity's hash of a name: its CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            m_bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return m_bools.TryGetValue(id, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            m_floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return m_floats.TryGetValue(id, out value) ? value : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The info never advances here: normalizedTime stays as Play set it, where Unity's
            // grows while the state plays; a layer never played gives the default info, hash and
            // time zero.
            AnimatorStateInfo info;
            return m_states.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo();
        }

        // A state name without its layer ("Idle") is taken as one of the base layer ("Base Layer.Idle").
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string fullName = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
            float time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_states[layer < 0 ? 0 : layer] = new AnimatorStateInfo(StringToHash(fullName), time);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The transition duration is ignored, so the state switches at once, where Unity
            // blends into it over that time.
            Play(stateName, layer, normalizedTime);
        }
    }
}
