/*
 * Holds audio asset data: a ScriptableObject with arrays of voice, sound effect, UI, music and
 * ambient entries, where each entry is a name, its clips and a source category. Every type here is
 * marked obsolete with error set, so code outside these types that refers to them does not build.
 */
using System;
using UnityEngine;

// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace

[Obsolete("Deprecated", true)]
[CreateAssetMenu(menuName = "Reigns/New Audio Data")]
public class AudioData : ScriptableObject
{
    [Obsolete("Voices need migrating", true)]
    public Voice[] voices;

    [Obsolete("Deprecated", true)]
    public SFX[] sfx;

    [Obsolete("Deprecated", true)]
    public SFX[] ui;

    [Obsolete("Deprecated", true)]
    public Music[] musicTracks;

    [Obsolete("Deprecated", true)]
    public Music[] ambientTracks;
}

[System.Serializable]
[Obsolete("Deprecated", true)]
public class AudioClipData
{
    public string name;
    public AudioClip[] clips;
    public SourceType source = SourceType.sfx;
}

[Serializable]
[Obsolete("Voices need migrating", true)]
public class Voice : AudioClipData
{
    public Voice(string name, AudioClip[] clips)
    {
        this.name = name;
        this.clips = clips;
        this.source = SourceType.vo;
    }
};

[Serializable]
[Obsolete("Deprecated", true)]
public class SFX : AudioClipData
{
    [HideInInspector] public AudioClip lastclip;

    public SFX(string name, AudioClip[] clips)
    {
        this.clips = clips;
        this.name = name;
        // The category comes from the first clip's name: a name containing "sfx" gives sfx and any
        // other name gives ui, so "ui_click" becomes ui. The array needs at least one clip.
        this.source = clips[0].name.Contains("sfx") ? SourceType.sfx : SourceType.ui;
    }
};

[Serializable]
[Obsolete("Deprecated", true)]
public class Music : AudioClipData
{
    public bool loop;
    public AudioClip Clip => clips[0];

    public Music(AudioClip clip)
    {
        this.clips = new[] { clip };
        if (clip != null)
        {
            // Both flags come from the clip name: "forest_env_loop" loops and is ambient, while
            // "theme" is a music track that does not loop.
            this.loop = clip.name.Contains("loop");
            this.source = clip.name.Contains("env") ? SourceType.ambient : SourceType.music;
        }
        this.name = clip.name;
    }

    public Music(AudioClip clip, bool loop)
    {
        this.clips = new AudioClip[] { clip };
        this.name = clip.name;
        this.source = clip.name.Contains("env") ? SourceType.ambient : SourceType.music;
        this.loop = loop;
    }
}
