/*
 * Holds the player's settings as a registered service: language, interaction and resolution
 * indices, full screen, haptics, minigame speed and six audio channels. Each non-master channel's
 * volume is scaled by the master channel's. Start exposes the language as an enum console variable
 * when a CVar manager exists, and OnDestroy removes it. Serialise and Deserialise move the
 * settings through JsonData. The ambient and UI channels take their values from the stored music
 * and sfx entries.
 */
using System;

using UnityEngine;

using Scaffold;
using Scaffold.Console;

namespace Fentafen.Reigns.Jalnenor
{
    public class SettingsModel : MonoBehaviour
    {
        [Serializable]
        public class AudioControl
        {
            public bool enabled = true;
            public float factor = 1f;

            public float current = 0.5f;

            public Action<bool, float> OnChanged;

            public AudioControl()
            {
            }

            public AudioControl(Func<float> GetMasterVolume)
            {
                this.GetMasterVolume = GetMasterVolume;
            }

            /// <summary>
            /// The master control keeps this default, so its volume is not scaled by anything
            /// further.
            /// </summary>
            Func<float> GetMasterVolume = () => 1f;

            public float Volume
            {
                // For example, master current 0.5 with factor 1 gives 0.5, and music current 0.8
                // then gives 0.8 × 1 × 0.5 = 0.4. A disabled control gives 0.
                get { return enabled ? (factor * current * GetMasterVolume()) : 0f; }
            }

            /// <summary>
            /// Each Set overload raises OnChanged with both current values, even when nothing
            /// changed.
            /// </summary>
            public void Set(bool enabled, float current)
            {
                this.enabled = enabled;
                this.current = current;
                OnChanged?.Invoke(this.enabled, this.current);
            }

            public void Set(float current)
            {
                this.current = current;
                OnChanged?.Invoke(this.enabled, this.current);
            }

            public void Set(bool enabled)
            {
                this.enabled = enabled;
                OnChanged?.Invoke(this.enabled, this.current);
            }
        }

        #region Inspector

        [SerializeField]
        int m_LanguageIndex;

        [SerializeField]
        int m_InteractionIndex;

        [SerializeField]
        int m_ResolutionIndex;

        [SerializeField]
        bool m_FullScreen;

        [SerializeField]
        bool m_Haptics;

        [SerializeField]
        AudioControl m_MasterControl;

        [SerializeField]
        AudioControl m_VoiceControl;

        [SerializeField]
        AudioControl m_MusicControl;

        [SerializeField]
        AudioControl m_AmbientControl;

        [SerializeField]
        AudioControl m_SfxControl;

        [SerializeField]
        AudioControl m_UIControl;

        #endregion


        private void Awake()
        {
            Services.Register(this);

            // Fresh instances with default values replace any serialized ones. Every channel
            // except master is wired to the master volume here.
            m_MasterControl = new AudioControl();
            m_VoiceControl = new AudioControl(GetMasterVolume);
            m_MusicControl = new AudioControl(GetMasterVolume);
            m_AmbientControl = new AudioControl(GetMasterVolume);
            m_SfxControl = new AudioControl(GetMasterVolume);
            m_UIControl = new AudioControl(GetMasterVolume);
        }

        private void Start()
        {
            var cvarManager = Services.Get<ICVarManager>(false);

            if (cvarManager != null)
            {
                // The getter shows the enum name for the current index. The setter parses a name
                // back through Enum.Parse, which throws for a name that isn't a SupportedLanguages
                // member.
                var languages = new EnumCVar("language", this, "Localisation language", 
                                             () => { return  ((SupportedLanguages)LanguageIndex).ToString(); },
                                             value => { SetLanguage((int)Enum.Parse<SupportedLanguages>(value)); }, 
                                             Enum.GetNames(typeof(SupportedLanguages)));

                cvarManager.Register(languages);
            }
        }

        private void OnDestroy()
        {
            Services.Unregister(this);
            // Removes every console variable registered with this component as owner.
            Services.Get<ICVarManager>(false)?.UnregisterAll(this);
        }

        void Update()
        {
        }


        [SerializeField] private float m_MinigameSpeed = 1;


        #region Properties

        public int LanguageIndex
        {
            get { return m_LanguageIndex; }
        }

        public int InteractionIndex
        {
            get { return m_InteractionIndex; }
            set { m_InteractionIndex = value; }
        }

        public int ResolutionIndex
        {
            get { return m_ResolutionIndex; }
            set { m_ResolutionIndex = value; }
        }

        public bool FullScreen
        {
            get { return m_FullScreen; }
            set { m_FullScreen = value; }
        }

        public bool Haptics
        {
            get { return m_Haptics; }
            set { m_Haptics = value; }
        }

        public float MinigameSpeed
        {
            get { return m_MinigameSpeed; }
            set { m_MinigameSpeed = value; }
        }

        public AudioControl MasterControl
        {
            get { return m_MasterControl; }
        }

        public AudioControl VoiceControl
        {
            get { return m_VoiceControl; }
        }

        public AudioControl MusicControl
        {
            get { return m_MusicControl; }
        }

        public AudioControl AmbientControl
        {
            get { return m_AmbientControl; }
        }

        public AudioControl SfxControl
        {
            get { return m_SfxControl; }
        }

        public AudioControl UIControl
        {
            get { return m_UIControl; }
        }

        #endregion


        #region Control

        /// <summary>
        /// Pushes the index to LocalisationUtil as well as storing it. Deserialise only sets the
        /// field, so a loaded language is not applied until SetLanguage is called.
        /// </summary>
        public void SetLanguage(int languageID)
        {
            m_LanguageIndex = languageID;
            LocalisationUtil.SetLanguageIndex(languageID);
        }

        #endregion

        #region Data

        public JsonData Serialise()
        {
            var data = new JsonData();

            data.WriteInt("languageIndex", m_LanguageIndex);
            data.WriteInt("interactionIndex", m_InteractionIndex);
            data.WriteInt("resolutionIndex", m_ResolutionIndex);
            data.WriteBool("fullScreen", m_FullScreen);
            data.WriteBool("haptics", m_Haptics);

            data.WriteInt("languageIndex", m_LanguageIndex);
            data.WriteInt("interactionIndex", m_InteractionIndex);

            // Each channel is stored as [enabled as 1 or 0, current]. Ambient and UI are not
            // stored separately.
            data.WriteFloatArray("masterControl", new[] { m_MasterControl.enabled ? 1f : 0f, m_MasterControl.current });
            data.WriteFloatArray("musicControl", new[] { m_MusicControl.enabled ? 1f : 0f, m_MusicControl.current });
            data.WriteFloatArray("sfxControl", new[] { m_SfxControl.enabled ? 1f : 0f, m_SfxControl.current });
            data.WriteFloatArray("voiceControl", new[] { m_VoiceControl.enabled ? 1f : 0f, m_VoiceControl.current });
            return data;
        }

        public bool Deserialise(JsonData data)
        {
            // Non-short-circuit & makes every read run even after an earlier one fails. The result
            // is true only if all reads succeed.
            var result =
                data.TryReadInt("languageIndex", ref m_LanguageIndex) &
                data.TryReadInt("interactionIndex", ref m_InteractionIndex) &
                data.TryReadInt("resolutionIndex", ref m_ResolutionIndex) &
                    data.TryReadBool("fullScreen", ref m_FullScreen) &
                    data.TryReadBool("haptics", ref m_Haptics) &

                    data.TryReadInt("languageIndex", ref m_LanguageIndex) &
                    data.TryReadInt("interactionIndex", ref m_InteractionIndex) &

                    data.TryReadFloatArray("masterControl", out var masterControl);
            if (masterControl != null)
                m_MasterControl.Set(masterControl[0] > 0.5f, masterControl[1]);

            result &= data.TryReadFloatArray("musicControl", out var musicControl);
            if (musicControl != null)
            {
                m_MusicControl.Set(musicControl[0] > 0.5f, musicControl[1]);
                // Ambient mirrors the stored music values.
                m_AmbientControl.Set(musicControl[0] > 0.5f, musicControl[1]);
            }
            result &= data.TryReadFloatArray("sfxControl", out var sfxControl);
            if (sfxControl != null)
            {
                m_SfxControl.Set(sfxControl[0] > 0.5f, sfxControl[1]);
                // UI mirrors the stored sfx values.
                m_UIControl.Set(sfxControl[0] > 0.5f, sfxControl[1]);
            }

            result &= data.TryReadFloatArray("voiceControl", out var voiceControl);
            if (voiceControl != null)
                m_VoiceControl.Set(voiceControl[0] > 0.5f, voiceControl[1]);
            return result;
        }

        float GetMasterVolume()
        {
            return m_MasterControl.Volume;
        }

        #endregion
    }
}
