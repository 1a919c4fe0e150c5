// Stand-in for the framework's AudioManager: the scene's clip list and numbered channels, each an AudioSource (no sound is output).
using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Core.Audio
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        [SerializeField]
        private List<AudioClip> m_clips;

        private readonly Dictionary<int, AudioChannel> m_channels = new Dictionary<int, AudioChannel>();

        public AudioClipReference GetClipAtIndex(int index)
        {
            return new AudioClipReference(m_clips[index]);
        }

        /// <summary>
        /// Plays on the channel's source, replacing what it played unless interrupt is false and it is still playing.
        /// fadeTime and onComplete are accepted as the callers pass them (0 and null).
        /// </summary>
        public void Play(AudioClipReference clip, int channel = 0, float fadeTime = 0f, bool interrupt = true, bool loop = false, Action onComplete = null)
        {
            AudioSource source = GetChannel(channel).GetAudioSource();
            if (!interrupt && source.isPlaying)
            {
                return;
            }
            source.clip = clip.clip;
            source.loop = loop;
            source.Play();
        }

        /// <summary>
        /// A one-shot plays over a channel without taking it, so it leaves no state behind.
        /// </summary>
        public void PlayOneShot(AudioClipReference clip, int channel = -1, float volume = 1f)
        {
        }

        public void PlayOneShot(string clipName)
        {
        }

        public AudioChannel GetChannel(int channel)
        {
            AudioChannel audioChannel;
            if (!m_channels.TryGetValue(channel, out audioChannel))
            {
                audioChannel = new AudioChannel(gameObject.AddComponent<AudioSource>());
                m_channels[channel] = audioChannel;
            }
            return audioChannel;
        }

        public void Stop(int channel)
        {
            GetChannel(channel).GetAudioSource().Stop();
        }
    }

    public class AudioClipReference
    {
        public readonly AudioClip clip;

        public AudioClipReference(AudioClip clip)
        {
            this.clip = clip;
        }
    }

    public class AudioChannel
    {
        private readonly AudioSource m_source;

        public AudioChannel(AudioSource source)
        {
            m_source = source;
        }

        public AudioSource GetAudioSource()
        {
            return m_source;
        }
    }
}
