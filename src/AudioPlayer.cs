/*
 * Caches audio clips by group and plays them through one AudioSource, which is created on the
 * first play. Play registers the group if needed and loads a clip from Resources only the first
 * time it is asked for, then reuses the cached entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips of a sound group, loaded from Resources/Sound/(group)/(clip).
/// </summary>
public class AudioPlayer : SingletonA<AudioPlayer>
{
    private readonly Dictionary<string, Dictionary<string, AudioClip>> m_dicGroups = new Dictionary<string, Dictionary<string, AudioClip>>();
    private AudioSource m_audioSource;

    private AudioPlayer()
    {
    }

    public void Load(string sGroup)
    {
        if (!m_dicGroups.ContainsKey(sGroup))
            m_dicGroups.Add(sGroup, new Dictionary<string, AudioClip>());
    }

    public void Play(string sGroup, string sClip, bool bLoop = false)
    {
        Load(sGroup);

        Dictionary<string, AudioClip> clips = m_dicGroups[sGroup];
        if (!clips.TryGetValue(sClip, out AudioClip clip))
        {
            clip = Resources.Load<AudioClip>(string.Format("Sound/{0}/{1}", sGroup, sClip));
            clips.Add(sClip, clip);
        }

        // The source's GameObject is kept across scene loads, so every scene plays through this
        // same source.
        if (m_audioSource == null)
        {
            GameObject go = new GameObject("AudioPlayer");
            Object.DontDestroyOnLoad(go);
            m_audioSource = go.AddComponent<AudioSource>();
        }

        // A looping clip takes the source's clip slot and replaces any earlier loop; PlayOneShot
        // plays over it and leaves that slot unchanged.
        if (bLoop)
        {
            m_audioSource.clip = clip;
            m_audioSource.loop = true;
            m_audioSource.Play();
        }
        else
        {
            m_audioSource.PlayOneShot(clip);
        }
    }
}
