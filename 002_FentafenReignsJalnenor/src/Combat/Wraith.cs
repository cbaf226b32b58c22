/*
 * A monster that can be damaged only while tangible. Each Yrden event sets a tangible tick count
 * and shows the trap effect; Tick counts it down and dematerialises the wraith when it runs out.
 * Also on Tick, the wraith may randomly raise spectral fog, which starts a five-tick countdown
 * that pauses both further fog and the tangible count.
 */
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Fentafen.Reigns.Jalnenor.Combat
{
  public class Wraith : Monster
  {
    /// <summary>
    /// Durations are in ticks: the fog effect's lifetime and how long a Yrden hit keeps the wraith
    /// tangible.
    /// </summary>
    [SerializeField] private int m_SpectralFogDuration = 2;
    [SerializeField] private int m_TangibleDuration = 24;

    [SerializeField] private float m_SpectralFogProbability = 0.0f;
    [SerializeField] private CanvasGroup m_TangibleCG = default;
    [SerializeField] private GameObject m_SpectralFogVfx = default;
    [SerializeField] private GameObject m_YrdenTrapVfx = default;
    [SerializeField] private GameObject m_YrdenTrapStartVfx = default;
    [SerializeField] private SoundEffect m_YrdenEndSfx = default;

    /// <summary>
    /// Ticks left before the fog and tangibility logic in Tick runs again.
    /// </summary>
    private int m_Countdown = 0;
    private int m_TangibleCount = 0;

    protected override void OnDestroy()
    {
      base.OnDestroy();
      CardsEventManager.YrdenEvent -= CardsEventManager_Yrden;
    }

    public override bool CanBeHurt
    {
      get { return IsTangible; }
    }

    public bool IsTangible
    {
      get { return m_TangibleCount > 0; }
    }

    /*
     *  Public
     */
    public override void Init(CombatView view, HealthView healthView)
    {
      base.Init(view, healthView);

      // Removing the handler before adding it keeps repeated Init calls from subscribing twice.
      CardsEventManager.YrdenEvent -= CardsEventManager_Yrden;
      CardsEventManager.YrdenEvent += CardsEventManager_Yrden;

      // The wraith starts each fight intangible, faded to half alpha.
      Dematerialise();
      m_Countdown = 0;
    }

    public override void Tick()
    {
      base.Tick();
      // While the countdown is above zero the tick returns early, so after fog sets it to 5 the
      // next four ticks skip both fog and the tangible count.
      m_Countdown = Mathf.Max(0, m_Countdown-1);
      if (m_Countdown > 0)
      {
        return;
      }

      if (UnityEngine.Random.value < m_SpectralFogProbability)
      {
        StartSpectralFog();
      }

      // Once the count reaches zero, Dematerialise runs on every tick; the end sound plays only on
      // the first of these, while the trap effect is still visible.
      if (--m_TangibleCount <= 0)
      {
        Dematerialise();
      }
    }

    private void StartSpectralFog()
    {
      CardsEventManager.SpectralFog();
      CardsEventManager.SpawnVFX(m_SpectralFogVfx, null, m_SpectralFogDuration);
      // Five ticks, counted by Tick, must pass before fog can trigger again.
      m_Countdown = 5;
    }

    protected override void CardsEventManager_LosingHealth(int value)
    {
      // Damage is dropped, not deferred, while intangible.
      if (IsTangible)
      {
        base.CardsEventManager_LosingHealth(value);
      }
    }

    private void Materialise()
    {
      m_YrdenTrapVfx.SetActive(true);

      var fxCg = m_YrdenTrapStartVfx.GetComponent<CanvasGroup>();
      fxCg?.DOFade(1.0f, 0.0f);
      fxCg?.DOFade(0.0f, 0.6f);
      m_YrdenTrapStartVfx.transform.DOPunchScale(Vector3.one * 0.1f,0.3f, 3, 0);
      
      // Fades to fully visible over one tick; Dematerialise fades back to half alpha.
      m_TangibleCG.DOFade(1.0f, MinigameManager.FractionOfTickToSeconds(1.0f));
    }

    private void Dematerialise()
    {
      m_TangibleCG.DOFade(0.5f, MinigameManager.FractionOfTickToSeconds(1.0f));

      if (m_YrdenTrapVfx.activeSelf)
      {
        m_YrdenEndSfx.Ref()?.Play();
      }
      m_YrdenTrapVfx.SetActive(false);
    }

    private void CardsEventManager_Yrden(int level)
    {
      // A Yrden level above zero gives 1.5 times the duration, truncated: the default 24 ticks
      // becomes 36. A new cast replaces the remaining count.
      m_TangibleCount = level > 0 ? (int)(m_TangibleDuration*1.5) : m_TangibleDuration;
      Materialise();
    }
  }
}
