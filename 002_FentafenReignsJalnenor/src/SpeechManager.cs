/*
 * Plays a voice to go with a line of text. The voice is made of short, overlapping repeats of the
 * bearer's sound effect, for a time that grows with the text length up to one second. Speak keeps
 * one coroutine at a time, and each new request stops the one before it. OnSpeak can swap the
 * bearer whose voice is used.
 */
using System;
using System.Collections;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class SpeechManager : MonoBehaviour
    {
        /// <summary>
        /// Called with false; its return value replaces the bearer type for the request.
        /// </summary>
        public Func<bool, BearerType> OnSpeak;

        /// <summary>
        /// The fraction of each random clip length that is cut from the wait before the next
        /// repeat.
        /// </summary>
        [SerializeField] float m_VoiceOverlap = 0.4f;

        [SerializeField] float m_CharactersPerSecond = 75;

        ServiceRef<INarrativeViewModel> m_NarrativeViewModel;

        ServiceRef<IGameModel> m_GameModel;


        bool m_SpokenThisFrame;

        Coroutine m_SpeakCoroutine;


        void Awake()
        {
            Services.Register(this);
        }

        void OnDestroy()
        {
            Services.Unregister(this);

            // If Destroyed by Scene change, Stop any active coroutines
            if (m_SpeakCoroutine != null)
            {
                StopCoroutine(m_SpeakCoroutine);
            }
        }

        /// <summary>
        /// The flag is cleared after all Updates, so Speak skips requests only during the frame in
        /// which the flag was set.
        /// </summary>
        void LateUpdate()
        {
            if (m_SpokenThisFrame)
            {
                m_SpokenThisFrame = false;
            }
        }

        /// <summary>
        /// The latest request wins. The none type is rejected before OnSpeak runs, but OnSpeak can
        /// still return none, which the coroutine then rejects.
        /// </summary>
        public void Speak(string text, BearerType type, float delayBeforeSpeak = 0f)
        {
            if (m_SpokenThisFrame)
            {
                return;
            }

            if (type == BearerType.none)
            {
                return;
            }

            // Stop previous speak requests
            if (m_SpeakCoroutine != null)
            {
                StopCoroutine(m_SpeakCoroutine);
                m_SpeakCoroutine = null;
            }

            // Allow event modifications
            if (OnSpeak != null)
            {
                type = OnSpeak(false);
            }

            m_SpeakCoroutine = StartCoroutine(DoSpeak_Coroutine(text, type, delayBeforeSpeak));
        }

        private IEnumerator DoSpeak_Coroutine(string text, BearerType type, float delayBeforeSpeak = 0.5f)
        {
            if (type == BearerType.none)
            {
                Debug.LogError($"(SpeechManager) No Unit Provided (value = {type})");
                yield break;
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                Debug.LogError($"(SpeechManager) No Text provided");
                yield break;
            }

            // The voice name is looked up by the bearer's enum value in BearerData.Voices and
            // loaded from Resources under AudioData/.
            string voiceEffectName = m_GameModel.Ref?.BearerData.Voices[(int)type];
            SoundEffect speech = Resources.Load<SoundEffect>("AudioData/" + voiceEffectName);

            // The wait happens even when no sound was found.
            yield return new WaitForSeconds(delayBeforeSpeak);

            if (speech == null)
            {
                yield break;
            }

            // For example, 30 characters at 75 per second gives 0.4 s of voice; 150 characters
            // gives 2, which is clamped to 1.
            float textLength = Mathf.Clamp(text.Length / m_CharactersPerSecond, 0, 1);
            float soundLength = 0;

            while (soundLength < textLength)
            {
                speech.Play(null, 0);

                float speechLength = UnityEngine.Random.Range(0.2f, 0.5f);
                // For example, a clip length of 0.3 gives 0.3·0.4 − 0.02 = 0.10, so the wait is
                // 0.20 s; for a 0.4 s line, that is two plays.
                float delay = speechLength - Mathf.Clamp((speechLength * m_VoiceOverlap) - 0.02f, -0.01f, 0.3f);

                soundLength += delay;

                yield return new WaitForSeconds(delay);
            }
        }
    }
}
