/*
 * Drives a RosettaPebble for the TextMeshProUGUI on the same GameObject, created lazily by Init
 * from Start or on the first use of TextMeshPro or Value. Init applies the serialized key and
 * optional language override, and SetKey reapplies them for a new key.
 */
using Scaffold;
using TMPro;
using UnityEngine;

public class RosettaPebbleComponent : MonoBehaviour
{
    public string locKey;

    [SerializeReference] TextMeshProUGUI _tmpText;
    [SerializeField] bool processGender;
    [SerializeField] bool ignoreAlignmentChanges;

    [Header("Language Override")]
    [SerializeField] bool useOverride;
    [SerializeField] SupportedLanguages overrideLanguage;

    RosettaPebble _rosettaPebble;

    void Start()
    {
        if (_rosettaPebble == null)
        {
            Init();
        }
    }

    void OnEnable()
    {
        // OnEnable runs before Start on first enable, so the pebble may not exist yet; later
        // enables rewrite the text for the current language.
        _rosettaPebble?.Refresh();
    }

    public TMP_Text TextMeshPro
    {
        get
        {
            if (_tmpText == null)
            {
                Init();
            }

            if (_tmpText == null)
            {
                Debug.LogError(name + " not init ?", transform);
                return null;
            }
            return _tmpText;
        }
    }

    public RosettaPebble Value
    {
        get
        {
            if (_rosettaPebble == null)
            {
                Init();
            }
            return _rosettaPebble;
        }
    }

    public void SetKey(string key)
    {
        if(locKey == key)
        {
            return;
        }

        // locKey is set before Value, so an Init triggered there already uses the new key.
        locKey = key;
        int overrideLanguageIndex = useOverride ? (int)overrideLanguage : -1;
        Value.SetTo(locKey, overrideLanguage: overrideLanguageIndex);
        Value.Refresh();
    }

    void Init()
    {
        // Replaces any serialized reference with the component found here; without one, Init stops
        // and the pebble stays null.
        _tmpText = GetComponent<TextMeshProUGUI>();
        if (_tmpText == null)
        {
            return;
        }

        _rosettaPebble = new RosettaPebble(_tmpText);

        if (string.IsNullOrEmpty(locKey))
        {
            return;
        }

        if (processGender)
        {
            Log.Error("PROCESS GENDER NOT IMPLEMENTED FOR ROSETTA PEBBLE COMPONENT");
        }

        _rosettaPebble.SetIgnoreAlignmentChanges(ignoreAlignmentChanges);
        int overrideLanguageIndex = useOverride ? (int)overrideLanguage : -1;
        _rosettaPebble.SetTo(locKey, overrideLanguage: overrideLanguageIndex);
        _rosettaPebble.Refresh();
    }

    /// <summary>
    /// Only the fields change; the pebble picks them up on the next SetKey with a different key, or
    /// on Init.
    /// </summary>
    public void SetLanguageOverride(int langIndex)
    {
        useOverride = true;
        overrideLanguage = (SupportedLanguages)langIndex;
    }

    public void ClearLanguageOverride()
    {
        useOverride = false;
    }
}
