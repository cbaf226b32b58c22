/*
 * Drives voice playback for card bearers and holds per-category groups of audio sources. It
 * registers itself with Services while alive and reads each category's volume from the settings
 * model. Speak cancels and fades any current speech, then starts a coroutine that picks random
 * clips from the bearer's voice until their overlapped length covers the text's duration. It then
 * plays those clips one after another across the voice sources. The class is marked obsolete with
 * error set, so other code cannot refer to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using UnityEngine;
using UnityEngine.Audio;

[Obsolete("Deprecated", true)]
public class JukeBox : MonoBehaviour
{
    private SettingsModel _settingsModel;
    public float MasterVolume => this._settingsModel.MasterControl.Volume;
    public float MusicVolume => this._settingsModel.MusicControl.Volume;
    public float AmbientVolume => this._settingsModel.AmbientControl.Volume;
    public float UIVolume => this._settingsModel.UIControl.Volume;
    public float SFXVolume => this._settingsModel.SfxControl.Volume;
    public float VoiceVolume => this._settingsModel.VoiceControl.Volume;

    /// <summary>
    /// Wraps a list of sources so that a whole category can have its volume set, be faded, be
    /// cleared or be asked for a free source together.
    /// </summary>
    [Serializable]
    public class AudioSourceControl
    {
        public List<AudioSource> sources;

        public void AdjustVolume(bool enabled, float current)
        {
            // Turning a category off kills running fades first, so a fade cannot later overwrite
            // the new volume.
            if (!enabled) foreach (var source in this.sources) source.DOKill();

            foreach (var source in this.sources)
            {
                source.volume = current;
            }
        }

        public void AdjustVolume(float current)
        {
            // A volume of zero counts as off and kills fades the same way.
            if (current == 0f)
            {
                foreach (var source in this.sources)
                {
                    source.DOKill();
                }
            }

            foreach (var source in this.sources)
            {
                source.volume = current;
            }
        }

        public void Clear()
        {
            foreach (var source in this.sources)
            {
                source.Stop();
                source.clip = null;
                source.loop = false;
            }
        }

        public void FadeOut(float length = 1f)
        {
            foreach (var source in this.sources)
            {
                // Completing any earlier fade first restores that fade's saved volume. The value
                // captured below is therefore the real level and not a half-faded one.
                source.DOKill(true);
                var sourceVolume = source.volume;

                // Only playing sources fade. Once silent they stop and get their old volume back,
                // so the next clip is audible.
                if (source.isPlaying)
                    source.DOFade(0f, length).OnComplete(() =>
                    {
                        source.Stop();
                        source.volume = sourceVolume;
                    });
            }
        }

        public AudioSource GetNextAvailableSource()
        {
            for (int i = 0; i < this.sources.Count; i++)
            {
                if (this.sources[i].isPlaying == false)
                {
                    return this.sources[i];
                }
            }
            // When every source is busy, the last one is returned and gets cut off by its next
            // use.
            return this.sources[this.sources.Count - 1];
        }
    }

    public AudioData audioData;

    public AudioMixer MasterMix;

    [Header("Sources")]
    public AudioSourceControl ambientSourceControl;
    public AudioSourceControl musicSourceControl;
    public AudioSourceControl voiceSourceControl;
    public AudioSourceControl sfxSourceControl;
    public AudioSourceControl uiSourceControl;

    [Header("Audio Data")]
    [Header("Voice")]
    public float voiceOverlap = 0.4f;
    public float charactersPerSecond = 75f;
    public Dictionary<BearerType, Voice> tempVoiceDict = new Dictionary<BearerType, Voice>();
    private Coroutine speakRoutine;
    public Func<bool, BearerType> OnSpeak;

    private List<Music> ambientPlaylist = new List<Music>();
    private Coroutine ambientRoutine;
    private AudioClip currentAmbient;

    private void Awake()
    {
        Services.Register(this);
    }

    private void OnDestroy()
    {
        Services.Unregister(this);
    }

    #region Voice Control
    public void Speak(string text, BearerType type, float delayBeforeSpeak = 0f)
    {
        // Nothing is spoken when voice volume is zero or no bearer is given.
        if(this.VoiceVolume == 0f) return;
        if (type == BearerType.none) return;
        if (this.speakRoutine != null)
        {
            this.StopCoroutine(this.speakRoutine);
            this.speakRoutine = null;
        }
        // The previous line's routine is stopped and its sound faded over a quarter second, so it
        // does not keep playing under the new line.
        this.voiceSourceControl.FadeOut(0.25f);
        if (this.OnSpeak != null)
        {
            // When a handler is set, its result for false replaces the requested bearer type.
            type = OnSpeak(false);
        }
        this.speakRoutine = this.StartCoroutine(this.DoSpeak(text, type, delayBeforeSpeak));
    }

    IEnumerator DoSpeak(string text, BearerType type, float delayBeforeSpeak = 0.5f)
    {
        if (type == BearerType.none)
        {
            Debug.LogError($"(Jukebox) No Unit Provided (value = {type})");
            yield break;
        }
        if (string.IsNullOrEmpty(text) || text.Length == 0)
        {
            Debug.LogError("(Jukebox) No Text provided");
            yield break;
        }

        yield return new WaitForSeconds(delayBeforeSpeak);
        // A voice is matched when its name equals the bearer type's name, and an unmatched type
        // falls back to a random voice.
        var voice = System.Array.Find(this.audioData.voices, ele => ele.name == type.ToString());
        //If this is a NPC or unknown delegate to the system
        if (voice == null)
        {
            voice = audioData.voices.RandomElement();
            Log.Warning("No bearer found, using random VO");
        }

        if (voice.clips == null || voice.clips.Length == 0)
        {
            Debug.LogError($"Voice: {voice.name} has no samples");
            yield break;
        }

        var remainingClips = new List<AudioClip>(voice.clips);
        var clipsToPlay = new List<AudioClip>();

        //get length of string and determinate how many sound file to play

        var textLength = Mathf.Clamp(text.Length / this.charactersPerSecond, 0f, 1f);
        var soundLength = 0f;
        var errorCount = 0;
        // The target duration is the character count over the rate, capped at one second, so 30
        // characters at 75 per second give 0.4 s. Clips are drawn at random without repeats until
        // their summed overlapped lengths reach that target or the voice runs out. More than ten
        // null clips abort the routine.
        while (soundLength < textLength && remainingClips.Count > 0)
        {
            var clipIndex = UnityEngine.Random.Range(0, remainingClips.Count);
            var clip = remainingClips[clipIndex];
            if (clip == null)
            {
                Debug.LogError(string.Format("Resource Load Fail: {0} couldn't find matching file.", "Audio/vo/" + voice.name + "/" + remainingClips[clipIndex].name));
                yield return null;
            }
            remainingClips.Remove(remainingClips[clipIndex]);
            if (clip != null)
            {
                clipsToPlay.Add(clip);
                soundLength += GetClipLength(clip);
            }
            else
            {
                errorCount++;
            }
            if (errorCount > 10)
            {
                Debug.LogError($"DoSpeak Routine failed for UnitType: {type}. Failed to get clip more than 10 times.");
                yield break;
            }
        }

        if (clipsToPlay.Count == 0)
        {
            yield break;
        }
        var sources = voiceSourceControl.sources;

        // The longest chosen clip is moved to the end of the list, so the line closes on it.
        var longestClip = clipsToPlay.Aggregate((clip1, clip2) => clip2.length > clip1.length ? clip2 : clip1);
        if (longestClip != null)
        {
            var longestIndex = clipsToPlay.FindIndex(c => System.Math.Abs(c.length - longestClip.length) < 0.01f);
            clipsToPlay.RemoveAt(longestIndex);
            clipsToPlay.Add(longestClip);
        }
        
        //assign and play n number of clips = length / average length
        for (var i = 0; i < clipsToPlay.Count; i++)
        {
            // Clips beyond the number of voice sources are skipped.
            if (i > sources.Count - 1)
            {
                break;
            }
            var source = sources[i];
            var previousClip = source.clip;

            source.DOKill(true);
            source.clip = clipsToPlay[i];
            source.Play();

            // After one frame the loop waits for the clip's overlapped length, so the next clip
            // starts just before this one ends. The source's earlier clip is then unloaded.
            yield return null;
            var totalLength = GetClipLength(clipsToPlay[i]);
            yield return new WaitForSeconds(totalLength);
            Resources.UnloadAsset(previousClip); //release clip
        }

        var count = clipsToPlay.Count;
        while (soundLength < textLength && remainingClips.Count > 0)
        {
            var clipIndex = UnityEngine.Random.Range(0, remainingClips.Count);
            var name = $"Audio/vo/{type}/{remainingClips[clipIndex]}";
            var clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;

            if (clip == null)
            {
                Debug.LogError("Resource Load Fail: " + name + " couldn't find matching file.");
                yield return null;
            }
            remainingClips.Remove(remainingClips[clipIndex]);
            soundLength += GetClipLength(clip);

            count++;
            if (count > sources.Count - 1) count = 0;

            var source = sources[count];
            var oldclip = source.clip;
            source.clip = clip;

            source.Play();
            
            yield return null;

            Resources.UnloadAsset(oldclip);
            var totalLength = GetClipLength(clip);

            yield return new WaitForSeconds(totalLength);
        }
    }
    #endregion Voice Control

    private float GetClipLength(AudioClip clip)
    {
        if (clip == null) return 0;
        // The overlap is the clip length times voiceOverlap minus 0.02, kept within -0.01 to 0.3,
        // and then subtracted. With an overlap of 0.4, a 0.5 s clip counts as 0.32 s and a 2 s
        // clip as 1.7 s, while null counts as zero.
        return clip.length - Mathf.Clamp(clip.length * this.voiceOverlap - 0.02f, -0.01f, 0.3f);
    }
}
