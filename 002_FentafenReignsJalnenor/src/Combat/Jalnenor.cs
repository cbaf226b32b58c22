/*
 * Drives the player character on the combat grid. Each Tick moves it one column in its facing
 * direction unless it is stunned or rooted, applies damage from a hurtful column, and counts down
 * the root, stun and poison timers. The view reports the resulting column change through
 * View_JalnenorColumnChanged, which stores the new column, may stun, and tweens the hop before
 * raising JalnenorLanding. Card events subscribed in Start set the timers, heal by sending
 * negative damage, or grant Quen charges that CardsEventManager_LosingHealth spends to absorb
 * hits. Update redraws the facing, roots and poison tint from this state every frame.
 */
using System.Collections;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor.Combat.VFX;
using Scaffold;
using Scaffold.Audio;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
  public class Jalnenor : MinigameBearer
  {
    [SerializeField] private SVGImage m_FacingLeftVisual = default;
    [SerializeField] private SVGImage m_FacingRightVisual = default;
    [SerializeField] private GameObject m_Roots = default;
    [SerializeField] private GameObject m_Bubbles = default;
    [SerializeField] private JalnenorVFXSpawner m_VfxSpawner = default;
    [SerializeField] private Sprite m_GeraltLeft = default;
    [SerializeField] private Sprite m_GeraltRight = default;
    [SerializeField] private Sprite m_DandelionLeft = default;
    [SerializeField] private Sprite m_DandelionRight = default;
    [SerializeField] private ParticleSystem m_QuenFX = default;
    [SerializeField] private ParticleSystem m_QuenEndFX = default;
    [SerializeField] private GameObject m_QuenStartFX = default;
    [SerializeField] private SoundEffect m_QuenStartSfx = default;
    [SerializeField] private SoundEffect m_QuenStopSfx = default;
    [SerializeField] private PlaySfx m_PoisonStartSfx = default;
    [SerializeField] private PlaySfx m_PoisonLoopSfx = default;
    [SerializeField] private PlaySfx m_PoisonStopSfx = default;

    /// <summary>
    /// Tint applied to both facing sprites in Update while any poison ticks remain; otherwise they
    /// are drawn white.
    /// </summary>
    [SerializeField] private Color m_PoisonedColour = new Color32(90, 255, 128, 255);

    private Cell m_Cell = null;
    /// <summary>
    /// Remaining durations in ticks; a value above zero means the effect is active, and Tick lowers
    /// each by one without going below zero.
    /// </summary>
    private int m_RootedTicks = 0;
    private int m_StunnedTicks = 0;
    private int m_PoisonedTicks = 0;
    /// <summary>
    /// Number of hits Quen can still absorb; each non-negative damage event spends one.
    /// </summary>
    private int m_QuenCount = 0;
    private bool m_HasQuen = false;
    /// <summary>
    /// The column the character occupies, compared by reference against the column passed with the
    /// roots event.
    /// </summary>
    private Column m_Column = null;
    private bool m_IsFacingRight = false;

    protected override void Start()
    {
      base.Start();

      if (CardsEventManager != null)
      {
        CardsEventManager.JalnenorLosingHealthEvent += CardsEventManager_LosingHealth;
        CardsEventManager.QuenEvent += CardsEventManager_QuenEvent;
        CardsEventManager.PotionEvent += CardsEventManager_PotionEvent;
        CardsEventManager.RootsEvent += CardsEventManager_RootsEvent;
        CardsEventManager.PoisonDropEvent += CardsEventManager_PoisonDropEvent;
        CardsEventManager.FinishingMoveEvent += CardsEventManager_FinisherEvent;
      }

      if (View != null)
      {
        View.JalnenorColumnChanged += View_JalnenorColumnChanged;
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      if (CardsEventManager != null)
      {
        CardsEventManager.JalnenorLosingHealthEvent -= CardsEventManager_LosingHealth;
        CardsEventManager.QuenEvent -= CardsEventManager_QuenEvent;
        CardsEventManager.PotionEvent -= CardsEventManager_PotionEvent;
        CardsEventManager.RootsEvent -= CardsEventManager_RootsEvent;
        CardsEventManager.PoisonDropEvent -= CardsEventManager_PoisonDropEvent;
        CardsEventManager.FinishingMoveEvent -= CardsEventManager_FinisherEvent;
      }

      if (View != null)
      {
        View.JalnenorColumnChanged -= View_JalnenorColumnChanged;
      }
    }

    protected override void Update()
    {
      base.Update();
      // Only one facing sprite is visible at a time, so turning needs nothing more than flipping
      // m_IsFacingRight.
      m_FacingLeftVisual.Ref()?.gameObject.SetActive(!m_IsFacingRight);
      m_FacingRightVisual.Ref()?.gameObject.SetActive(m_IsFacingRight);

      // Shows one root child per remaining root tick: with 2 ticks and 3 children, children 0 and
      // 1 are active and child 2 is hidden.
      int numRoots = m_Roots.transform.childCount;
      for (int i = 0; i < numRoots; ++i)
      {
        m_Roots.transform.GetChild(i).gameObject.SetActive(m_RootedTicks > i);
      }

      if (IsStunned)
      {
        StartCoroutine(Hurt_Coroutine());
      }

      // Both sprites are tinted, so the tint holds whichever way the character faces.
      Color poisonColour = m_PoisonedTicks > 0 ? m_PoisonedColour : Color.white;
      m_FacingLeftVisual.SetColour(poisonColour);
      m_FacingRightVisual.SetColour(poisonColour);
    }
    
    public bool IsFacingRight {
      get { return m_IsFacingRight; }
      set { m_IsFacingRight = value; }
    }

    public bool HasQuen
    {
      get { return m_HasQuen; }
    }

    public int QuenCount
    {
      get { return m_QuenCount; }
    }

    public bool IsRooted
    {
      get { return m_RootedTicks > 0; }
    }

    public int RootedTicks
    {
      get { return m_RootedTicks; }
    }

    public bool IsStunned
    {
      get { return m_StunnedTicks > 0; }
    }

    public int StunnedTicks
    {
      get { return m_StunnedTicks; }
    }

    public bool IsPoisoned
    {
      get { return m_PoisonedTicks > 0; }
    }

    public int PoisonedTicks
    {
      get { return m_PoisonedTicks; }
    }

    public bool CanMove
    {
      get { return !IsStunned && !IsRooted; }
    }

    /*
     *  Public
     */
    public override void Init(CombatView view, HealthView healthView)
    {
      base.Init(view, healthView);

      // The player-character setting picks which sprite pair both facing images use.
      bool playerIsDandelion = MinigameManager.Settings.PlayerIsDandelion;
      m_FacingLeftVisual.sprite = playerIsDandelion ? m_DandelionLeft : m_GeraltLeft;
      m_FacingRightVisual.sprite = playerIsDandelion ? m_DandelionRight : m_GeraltRight;

      SetHealth(MinigameManager.Settings.MaxJalnenorHealth);
      // The bubbles object is shown only when the current monster is a FishPerson.
      m_Bubbles.Ref()?.SetActive(view.Monster is FishPerson);
      m_QuenFX.Stop();
    }

    public override void Tick()
    {
      // Adding NumColumns before the modulo keeps the index non-negative, so moves wrap around:
      // with 5 columns, index 0 and increment -1 give (0+5-1)%5 = 4, and index 4 with +1 gives
      // (4+5+1)%5 = 0.
      Column GetColumnInDirection(int increment)
      {
        if (View.JalnenorColumn == null)
        {
          return null;
        }

        int columnIndex = View.JalnenorColumn.Index;
        columnIndex = (columnIndex + View.NumColumns + increment) % View.NumColumns;
        columnIndex = Mathf.Clamp(columnIndex, 0, View.NumColumns - 1);

        return View.GetColumn(columnIndex);
      }

      base.Tick();

      // The move only asks the view to change column; the position, tweens and m_Column update
      // arrive through View_JalnenorColumnChanged.
      if (View != null && CanMove)
      {
        int increment = m_IsFacingRight ? 1 : -1;
        Column newColumn = GetColumnInDirection(increment);
        if (newColumn != null)
        {
          View.SetJalnenorColumn(newColumn.Index);
        }
      }

      // m_Column is set only by View_JalnenorColumnChanged, so a column change must have happened
      // before the first Tick.
      if (m_Column.IsHurtful)
      {
        CardsEventManager.JalnenorLosingHealth(m_Column.HurtfulDamage);
      }

      // The timers are lowered after the move check, so a root of N ticks blocks movement on the
      // next N ticks.
      m_RootedTicks = Mathf.Max(0, m_RootedTicks-1);
      m_StunnedTicks = Mathf.Max(0, m_StunnedTicks-1);

      // Poison does no damage while it runs; it deals 1 damage once, on the tick its counter
      // reaches zero, and then swaps the looping sound for the stop sound. A duration of 3 deals
      // the damage on the third tick.
      if (m_PoisonedTicks > 0)
      {
        if (--m_PoisonedTicks == 0)
        {
          CardsEventManager.JalnenorLosingHealth(1);
          m_PoisonLoopSfx.Ref()?.Stop();
          m_PoisonStopSfx.Ref()?.Play();
        }
      }
    }

    /*
     *  Private
     */
    public void View_JalnenorColumnChanged(Column newColumn, Column oldColumn)
    {
      // A stunned character ignores the change entirely, leaving m_Column and its position as they
      // were.
      if (IsStunned)
      {
        return;
      }

      // Being moved while rooted still goes ahead, but it uses up one root tick and plays the hurt
      // reaction.
      if (m_RootedTicks > 0)
      {
        m_RootedTicks--;
        StartCoroutine(Hurt_Coroutine(true));
      }

      m_Column = newColumn;
      // Landing on a super-loud column restarts the stun timer at the configured duration rather
      // than adding to it.
      if (m_Column.IsSuperLoud)
      {
        m_StunnedTicks = MinigameManager.Parameters.StunnedDuration;
      }

      if (MinigameManager == null)
      {
        return;
      }

      // Tweens from an earlier move are cleared before new ones start; those on the transform and
      // the Shaker are completed first, so the new tweens begin from the finished position and
      // rotation.
      DOTween.Kill(gameObject, complete: false);
      transform.DOKill(complete: true);
      Shaker.transform.DOKill(complete: true);
      float normalisedSpeed = 0.5f;
      // The whole hop lasts half a tick, and its horizontal and vertical parts are split into two
      // halves of that time.
      float transitionDuration = MinigameManager.FractionOfTickToSeconds(normalisedSpeed);
      float transitionHalfDuration = transitionDuration / 2.0f;

      // Deal with wrap-around transitions
      bool wrappingLeftToRight = oldColumn?.Index == 0 && newColumn.Index == View.NumColumns - 1;
      bool wrappingRightToLeft = oldColumn?.Index == (View.NumColumns - 1) && newColumn.Index == 0;
      // On a wrap the character slides off its side of the screen during the first half, jumps
      // instantly to the opposite side, then slides to the column during the second half.
      if (wrappingLeftToRight || wrappingRightToLeft)
      {
        float moveOutTo = wrappingLeftToRight ? -700.0f : 700.0f;
        float moveInFrom = wrappingLeftToRight ? 700.0f : -700.0f;
        transform.DOLocalMoveX(moveOutTo, transitionHalfDuration).SetEase(Ease.Linear);
        transform.DOLocalMoveX(moveInFrom, 0.0f).SetDelay(transitionHalfDuration);
        transform.DOMoveX(m_Column.transform.position.x, transitionHalfDuration).SetDelay(transitionHalfDuration).SetEase(Ease.Linear);
      }
      else // Otherwise, just do a steadfast translation move
      {
        transform.DOMoveX(m_Column.transform.position.x, transitionDuration).SetEase(Ease.Linear);
      }
      // A vertical hop: rise 30 units above the footer cell with a fast-out ease, then fall back
      // onto it with an accelerating ease over the second half.
      transform.DOLocalMoveY(View.GetFooterCell(newColumn.Index).localPosition.y + 30.0f, transitionHalfDuration).SetEase(Ease.OutExpo);
      transform.DOLocalMoveY(View.GetFooterCell(newColumn.Index).localPosition.y, transitionHalfDuration).SetDelay(transitionHalfDuration).SetEase(Ease.InCirc);
      // The scale tween runs for the full transition and serves as the timer that raises
      // JalnenorLanding with the new column once the hop ends.
      transform.DOScale(1.0f, transitionDuration).OnComplete(() =>
      {
        CardsEventManager.JalnenorLanding(m_Column);
      });

      // The spin turns toward the side the character is coming from, set by the sign of its offset
      // from the target column.
      float spinDirection = Mathf.Sign(transform.position.x - m_Column.transform.position.x);
      if (spinDirection == 0.0f)
      {
        return;
      }

      // Column index 3 always spins with a direction of -1, whatever side the move came from.
      if (newColumn.Index == 3)
      {
        spinDirection = -1.0f;
      }

      // Roughly 10% of moves get a full 360-degree spin, 40% a 20-degree punch rotation, and the
      // remaining 50% no rotation.
      float rand = UnityEngine.Random.value;
      if (rand < 0.1f)
      {
        Shaker.transform.DORotate(new Vector3(0, 0, 360.0f * spinDirection), MinigameManager.FractionOfTickToSeconds(0.7f), RotateMode.FastBeyond360);
      }
      else if (rand <  0.5f)
      {
        Shaker.transform.DOPunchRotation(new Vector3(0, 0, 20.0f * spinDirection), MinigameManager.FractionOfTickToSeconds(0.6f), 1, 0.0f);
      }
    }

    private void CardsEventManager_PotionEvent()
    {
      // The heal is sent as negative damage, so it bypasses Quen absorption and the damage haptic,
      // which react only to non-negative or positive values.
      int amount = MinigameManager.Parameters.Potion0Health;
      if (UpgradeManager.HasUpgrade(UpgradeTypes.Potion, 2))
      {
        amount = MinigameManager.Parameters.Potion2Health;
      }
      CardsEventManager.JalnenorLosingHealth(-amount);
    }

    protected override void CardsEventManager_LosingHealth(int value)
    {
      // The cheat blocks only positive damage; heals still get through.
      if (MinigameManager.Cheats.PreventDamage && value > 0)
      {
        return;
      }

      // On Easy, a hit taken at 1 health first grants 1000 Quen charges, and the check below at
      // once spends one of them to absorb that hit.
      if (MinigameManager.Settings.Difficulty == MinigameDifficulty.Easy && CurrentHealth == 1)
      {
        m_QuenCount = 1000;
        m_HasQuen = true;
        StartCoroutine(QuenActivation_Coroutine());
      }

      // A hit of zero or more uses up a charge instead of lowering health; when the last charge
      // goes, Quen is switched off, and otherwise the end effect replays to show the block.
      if (m_QuenCount > 0 && value >= 0)
      {
        m_QuenCount = Mathf.Max(0, m_QuenCount-1);
        if (m_QuenCount <= 0)
        {
          StartCoroutine(QuenDeactivation_Coroutine());
        }
        else
        {
          m_QuenEndFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
          m_QuenEndFX.Play();
        }
      }
      else
      {
        base.CardsEventManager_LosingHealth(value);
      }
    }

    private void CardsEventManager_QuenEvent(int level)
    {
      // The charge count is overwritten, not added to: 2 charges when the level is above zero,
      // otherwise 1.
      m_QuenCount = level > 0 ? 2 : 1;
      m_HasQuen = true;
      StartCoroutine(QuenActivation_Coroutine());
    }

    private void CardsEventManager_RootsEvent(Column column, int duration)
    {
      // Roots take hold only if they target the column the character stands in, and they replace
      // any remaining root ticks.
      if (column == m_Column)
      {
        m_RootedTicks = duration;
      }
    }

    private void CardsEventManager_PoisonDropEvent(Column column, int duration)
    {
      // The poison timer restarts at the configured duration each time, whatever the dropped
      // column or duration.
      m_PoisonedTicks = MinigameManager.Parameters.PoisonDebuffDuration;
      m_PoisonStartSfx.Ref()?.Play();
      m_PoisonLoopSfx.Ref()?.Play();
    }

    private void CardsEventManager_FinisherEvent()
    {
      // Finisher upgrade level 0 deals Finisher1Damage and level 1 deals Finisher2Damage; any
      // other level gives 0, and then no damage event is sent.
      int damage = UpgradeManager.GetUpgradeLevel(UpgradeTypes.Finisher) switch
      {
        0 => MinigameManager.Parameters.Finisher1Damage,
        1 => MinigameManager.Parameters.Finisher2Damage,
        _ => 0
      };

      if (damage > 0)
      {
        CardsEventManager.MonsterLosingHealth(damage);
      }
    }

    private IEnumerator QuenActivation_Coroutine()
    {
      m_QuenFX.Play();
      m_QuenStartSfx.Ref()?.Play();
      m_QuenEndFX.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);

      // Snaps the start effect's CanvasGroup to full alpha, fades it out over 0.6 seconds, and
      // gives it a short scale punch as a flash.
      var quenCG = m_QuenStartFX.GetComponent<CanvasGroup>();
      quenCG?.DOFade(1.0f, /*duration=*/0.0f);
      quenCG?.DOFade(0.0f, /*duration=*/0.6f);
      m_QuenStartFX.transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 3, 0);

      yield return null;
    }

    private IEnumerator QuenDeactivation_Coroutine()
    {
      // With the Quen upgrade at level 2, the breaking shield has a 50% chance to deal 1 damage to
      // the monster.
      if (Services.Get<MinigameUpgradeManager>().HasUpgrade(UpgradeTypes.Quen, 2) && Random.value < 0.5f)
      {
        CardsEventManager.MonsterLosingHealth(1);
      }

      m_QuenFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
      m_QuenEndFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
      m_QuenEndFX.Play();
      m_QuenStopSfx.Ref()?.Play();

      // HasQuen stays true for half a tick while the end effect plays and is cleared only after
      // this wait.
      yield return new WaitForSeconds(MinigameManager.FractionOfTickToSeconds(0.5f));
      
      m_QuenCount = 0;
      m_HasQuen = false;
    }
  }
}
