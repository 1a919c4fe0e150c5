// Stand-in for the framework's UI.UIAnimator: plays the scene's placeholder clips by name and calls back when one has run its length.
using System;
using UnityEngine;

namespace UI
{
    public class UIAnimator : MonoBehaviour
    {
        [SerializeField]
        private AnimationClip[] m_clips;

        private string m_currentAnim;
        private float m_length;
        private float m_elapsed;
        private Action m_onComplete;

        /// <summary>
        /// Replaces the animation playing, whose callback is then never called. The callback comes once the
        /// clip's length has passed in scaled time, or on the next update when there is no clip of that name.
        /// </summary>
        public void PlayAnimation(string anim, Action onComplete = null, float startTime = 0f)
        {
            m_currentAnim = anim;
            m_onComplete = onComplete;
            m_elapsed = startTime;
            m_length = 0f;
            if (m_clips != null)
            {
                foreach (AnimationClip clip in m_clips)
                {
                    if (clip != null && clip.name == anim)
                    {
                        m_length = clip.length;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The name of the animation still running, or null when idle.
        /// </summary>
        public string GetCurrentAnim()
        {
            return m_currentAnim;
        }

        private void Update()
        {
            if (m_currentAnim == null)
            {
                return;
            }
            m_elapsed += Time.deltaTime;
            if (m_elapsed >= m_length)
            {
                Action onComplete = m_onComplete;
                m_currentAnim = null;
                m_onComplete = null;
                if (onComplete != null) onComplete();
            }
        }
    }
}
