/*
 * Turns combat events into sound effects and haptics, with no game logic of its own. Start
 * subscribes to the minigame tick, card spawns and the card event manager's damage, sign, Quen and
 * potion events, each only if its service reference resolves, and OnDestroy removes the same
 * handlers where a reference was obtained. Each handler plays one effect, with a few gated by the
 * values they receive.
 */
using System.Linq;
using Scaffold;
using Scaffold.Audio;
using Scaffold.Haptics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
  public class MinigameFXPlayer : MonoBehaviour
  {
    /// <summary>
    /// Service references, looked up through their Ref property, which may be null when a service
    /// is missing.
    /// </summary>
    private ServiceRef<MinigameManager> m_MinigameManager = default;
    private ServiceRef<CardManager> m_CardManager = default;
    private ServiceRef<MinigameCardsEventManager> m_EventManager = default;

    [SerializeField] private SoundEffect m_NewCardSfx = default;
    [SerializeField] private SoundEffect m_CardMovingSfx = default;
    [SerializeField] private HapticsEffect m_JalnenorDamageEffect = default;
    [SerializeField] private HapticsEffect m_MonsterDamageEffect = default;
    [SerializeField] private HapticsEffect m_IgniEffect = default;
    [SerializeField] private HapticsEffect m_AxiiEffect = default;
    [SerializeField] private HapticsEffect m_AxiiEndedEffect = default;
    [SerializeField] private HapticsEffect m_YrdenEffect = default;
    [SerializeField] private HapticsEffect m_AardEffect = default;
    [SerializeField] private HapticsEffect m_QuenEffect = default;
    [SerializeField] private HapticsEffect m_PotionEffect = default;

    // Start is called before the first frame update
    private void Start()
    {
      if (m_MinigameManager.Ref != null)
      {
        // The card-moving sound is driven by the tick, since cards advance once per tick.
        m_MinigameManager.Ref.Ticked += MinigameManager_Ticked;
      }

      if (m_CardManager.Ref != null)
      {
        m_CardManager.Ref.CardSpawnedEvent += CardManager_CardSpawned;
      }

      if (m_EventManager.Ref != null)
      {
        m_EventManager.Ref.JalnenorLosingHealthEvent += EventManager_JalnenorLosingHealth;
        m_EventManager.Ref.MonsterLosingHealthEvent += EventManager_MonsterLosingHealth;
        m_EventManager.Ref.IgniEvent += EventManager_Igni;
        m_EventManager.Ref.AxiiEvent += EventManager_Axii;
        m_EventManager.Ref.AxiiEndedEvent += EventManager_AxiiEnded;
        m_EventManager.Ref.YrdenEvent += EventManager_Yrden;
        m_EventManager.Ref.AardEvent += EventManager_Aard;
        m_EventManager.Ref.QuenEvent += EventManager_Quen;
        m_EventManager.Ref.PotionEvent += EventManager_Potion;
      }
    }

    private void OnDestroy()
    {
      // Handlers are removed only from services that were actually resolved, so destruction does
      // not look up missing services.
      if (m_MinigameManager.HasRef)
      {
        m_MinigameManager.Ref.Ticked -= MinigameManager_Ticked;
      }
      if (m_CardManager.HasRef)
      {
        m_CardManager.Ref.CardSpawnedEvent -= CardManager_CardSpawned;
      }
      if (m_EventManager.HasRef)
      {
        m_EventManager.Ref.JalnenorLosingHealthEvent -= EventManager_JalnenorLosingHealth;
        m_EventManager.Ref.MonsterLosingHealthEvent -= EventManager_MonsterLosingHealth;
        m_EventManager.Ref.IgniEvent -= EventManager_Igni;
        m_EventManager.Ref.AxiiEvent -= EventManager_Axii;
        m_EventManager.Ref.AxiiEndedEvent -= EventManager_AxiiEnded;
        m_EventManager.Ref.YrdenEvent -= EventManager_Yrden;
        m_EventManager.Ref.AardEvent -= EventManager_Aard;
        m_EventManager.Ref.QuenEvent -= EventManager_Quen;
        m_EventManager.Ref.PotionEvent -= EventManager_Potion;
      }
    }

    /*
     *  Sound FX
     */
    private void MinigameManager_Ticked()
    {
      // The moving sound plays only while at least one spawned card exists; a missing card manager
      // counts as none.
      if (m_CardManager.Ref?.SpawnedCards.Any() ?? false)
      {
        m_CardMovingSfx.Ref()?.Play();
      }
    }

    private void CardManager_CardSpawned(MinigameCard card)
    {
      m_NewCardSfx.Ref()?.Play();
    }

    private void EventManager_JalnenorLosingHealth(int amount)
    {
      // Negative amounts are heals from potions, so only real damage (above zero) triggers the
      // damage haptic.
      if (amount > 0)
      {
        m_JalnenorDamageEffect.Ref()?.Play();
      }
    }

    private void EventManager_MonsterLosingHealth(int amount)
    {
      // Unlike the player's damage, every monster damage event gives feedback, whatever the
      // amount.
      m_MonsterDamageEffect.Ref()?.Play();
    }

    /// <summary>
    /// The column and level arguments are ignored; every Igni cast plays the same haptic, as do the
    /// other sign handlers below.
    /// </summary>
    private void EventManager_Igni(int columnID, int level)
    {
      m_IgniEffect.Ref()?.Play();
    }

    private void EventManager_Axii(int level)
    {
      m_AxiiEffect.Ref()?.Play();
    }

    private void EventManager_AxiiEnded()
    {
      m_AxiiEndedEffect.Ref()?.Play();
    }

    private void EventManager_Yrden(int level)
    {
      m_YrdenEffect.Ref()?.Play();
    }

    private void EventManager_Aard(int columnID, int level)
    {
      m_AardEffect.Ref()?.Play();
    }

    private void EventManager_Quen(int level)
    {
      m_QuenEffect.Ref()?.Play();
    }

    private void EventManager_Potion()
    {
      m_PotionEffect.Ref()?.Play();
    }
  }
}
