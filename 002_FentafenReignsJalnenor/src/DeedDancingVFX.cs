/*
 * Plays a scripted swipe demonstration each time the deed effect manager resets its swipe timer. A
 * hand is spawned invisible, faded in while it moves to the footer height, paused, moved up to the
 * card, paused, then slid to a randomly chosen side while the narrative input fallback position is
 * tweened the same way, and finally the choice is submitted. Each step kills the shared
 * TimedSwipeSequence held on the manager and builds a new one whose last callback starts the next
 * step, so one step's sequence is live at a time. Steps up to the card are scaled by the swipe
 * timer; drag timings are used as given. ResetSequence tears the hand down and restores input
 * state at every timer reset and on destroy.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using Scaffold;
using UnityEngine.UI;
using Unity.VectorGraphics;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Moves the swipe hand to the card and swipes the card to a random side.
    /// Uses the designer vars to control timing.
    /// </summary>
    public class DeedDancingVFX : MonoBehaviour
    {
        /// <summary>
        /// Instantiated under m_HandParent by CreateHand at the start of each run.
        /// </summary>
        [SerializeField]
        private GameObject m_HandPrefab;
        [SerializeField]
        private Transform m_HandParent;

        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<NodeManager> m_NodeManager;
        private ServiceRef<INarrativeViewModel> m_NarrativeVM;
        private ServiceRef<INarrativeInputs> m_NarrativeInputs;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        /// <summary>
        /// Fetched in Start; its TimedSwipeSequence is the single sequence every step below
        /// replaces.
        /// </summary>
        private DeedEffectManager m_DeedEffectManager;
        private float m_TimerProgress;
        private SVGImage m_HandSprite;
        private Transform m_Hand;
        private Color m_HandColour;
        /// <summary>
        /// Cached in Start; its swipeTimer turns the designer fractions into seconds.
        /// </summary>
        private DeedDancingParameters m_DeedParams;

        /// <summary>
        /// MoveHandToFooter runs on every OnSwipeTimerReset, which starts a whole new run.
        /// </summary>
        private void Start()
        {
            m_DeedEffectManager = Services.Get<DeedEffectManager>();
            m_NarrativeVM.Ref.NarrativeResumed += Show;
            m_NarrativeVM.Ref.NarrativeExited += Hide;
            m_DeedEffectManager.OnSwipeTimerReset += MoveHandToFooter;
            m_DeedParams = m_DeedEffectManager.DeedEffectParameters.DeedDancingParameters;
        }

        /// <summary>
        /// Resetting first destroys the hand and releases suspension and lockout before the
        /// handlers are removed.
        /// </summary>
        private void OnDestroy()
        {
            ResetSequence();
            m_NarrativeVM.Ref.NarrativeResumed -= Show;
            m_NarrativeVM.Ref.NarrativeExited -= Hide;
            m_DeedEffectManager.OnSwipeTimerReset -= MoveHandToFooter;
        }

        private void Update()
        {
            m_DeedEffectManager.GetSwipeTimerProgress();
            float swipeTimer = m_DeedParams.swipeTimer;
        }

        /// <summary>
        /// Kill(false) stops the sequence without completing it, so pending callbacks such as
        /// DoSwipe do not fire; it can run when no sequence or hand exists.
        /// </summary>
        private void ResetSequence()
        {
            if (m_DeedEffectManager.TimedSwipeSequence != null)
            {
                m_DeedEffectManager.TimedSwipeSequence?.Kill(false);
                m_DeedEffectManager.TimedSwipeSequence = null;
            }
            if (m_Hand != null)
            {
                GameObject.Destroy(m_Hand?.gameObject);
                m_Hand = null;
            }
            m_NarrativeInputs.Ref.FallbackPosition = new Vector2(0, 0);
            m_DeedEffectManager.SuspendTimedSwipe(false);
            m_DeedEffectManager.SetSwipeLockout(false);
            m_DeedEffectManager.SetSwiftFootedSwipeSelection(CardSelectionZones.None);
        }

        /// <summary>
        /// Negating x scale mirrors the hand; alpha starts at 0 so the footer step can fade it in.
        /// </summary>
        private void CreateHand()
        {
            GameObject handGO = GameObject.Instantiate(m_HandPrefab, m_HandParent);
            m_Hand = handGO.transform;
            Vector3 localScale = m_Hand.localScale;
            localScale.x *= -1.0f;
            m_Hand.localScale = localScale;
            m_HandSprite = m_Hand.GetComponent<SVGImage>();
            m_HandColour = m_HandSprite.color;
            m_HandColour.a = 0;
            m_HandSprite.color = m_HandColour;
        }

        private void Show(System.Action onComplete)
        {
        }

        private void Hide()
        {
        }

        /// <summary>
        /// Resets before anything else, so a timer reset mid-run restarts from a fresh hand; if
        /// CanStartSequence fails, no hand is left.
        /// </summary>
        private void MoveHandToFooter()
        {
            ResetSequence();
            if (!CanStartSequence())
            {
                return;
            }

            CreateHand();
            if (m_DeedEffectManager.TimedSwipeSequence != null)
            {
                m_DeedEffectManager.TimedSwipeSequence.Kill(false);
            }
            m_DeedEffectManager.TimedSwipeSequence = DOTween.Sequence();

            // With swipeTimer 4 and FooterMoveStartTime 0.25, the move starts at 1 second.
            float start = AdjustForSwipeTimer(m_GameFeel.FooterMoveStartTime);
            float duration = AdjustForSwipeTimer(m_GameFeel.FooterMoveDuration);
            m_DeedEffectManager.TimedSwipeSequence
                .Insert(start, m_Hand.DOLocalMoveY(m_GameFeel.FooterYPos, duration))
                .SetEase(m_GameFeel.FooterMoveEase);
            // The fade shares start and duration with the move, so the hand is fully opaque on
            // arrival.
            m_DeedEffectManager.TimedSwipeSequence
                .Insert(start, m_HandSprite.DOFade(1.0f, duration));
            m_DeedEffectManager.TimedSwipeSequence
                .InsertCallback(start + duration, OnHandArrivedAtFooter);
        }

        /// <summary>
        /// Replaces the sequence with one that only waits the scaled footer pause, then calls
        /// MoveHandToCard.
        /// </summary>
        private void OnHandArrivedAtFooter()
        {
            if (m_DeedEffectManager.TimedSwipeSequence != null)
            {
                m_DeedEffectManager.TimedSwipeSequence.Kill(false);
            }
            m_DeedEffectManager.TimedSwipeSequence = DOTween.Sequence();
            float delayBeforeCardMove = AdjustForSwipeTimer(m_GameFeel.FooterArrivePauseTime);
            m_DeedEffectManager.TimedSwipeSequence
                .InsertCallback(delayBeforeCardMove, MoveHandToCard);
        }

        /// <summary>
        /// Starts moving at once; the arrival callback fires when the scaled move ends.
        /// </summary>
        private void MoveHandToCard()
        {
            if (m_DeedEffectManager.TimedSwipeSequence != null)
            {
                m_DeedEffectManager.TimedSwipeSequence.Kill(false);
            }
            m_DeedEffectManager.TimedSwipeSequence = DOTween.Sequence();
            float delayBeforeCardMoveStart = 0;
            float moveDuration = AdjustForSwipeTimer(m_GameFeel.CardMoveTime);
            m_DeedEffectManager.TimedSwipeSequence
                .Insert(delayBeforeCardMoveStart, m_Hand.DOLocalMoveY(m_GameFeel.CardYPos, moveDuration))
                .SetEase(m_GameFeel.CardMoveEase);
            m_DeedEffectManager.TimedSwipeSequence
                .InsertCallback(moveDuration, OnHandArrivedAtCard);
        }

        /// <summary>
        /// Waits the scaled card pause, then calls DragCard.
        /// </summary>
        private void OnHandArrivedAtCard()
        {
            if (m_DeedEffectManager.TimedSwipeSequence != null)
            {
                m_DeedEffectManager.TimedSwipeSequence.Kill(false);
            }
            m_DeedEffectManager.TimedSwipeSequence = DOTween.Sequence();
            float delay = AdjustForSwipeTimer(m_GameFeel.CardArrivePauseTime);
            m_DeedEffectManager.TimedSwipeSequence
                .InsertCallback(delay, DragCard);
        }

        /// <summary>
        /// Suspension and lockout are held from here until DoSwipe or ResetSequence releases them.
        /// </summary>
        private void DragCard()
        {
            m_DeedEffectManager.SuspendTimedSwipe(true);
            m_DeedEffectManager.SetSwipeLockout(true);
            if (m_DeedEffectManager.TimedSwipeSequence != null)
            {
                m_DeedEffectManager.TimedSwipeSequence.Kill(false);
            }
            m_DeedEffectManager.TimedSwipeSequence = DOTween.Sequence();

            // A uniform roll below 0.5 picks Left, otherwise Right.
            CardSelectionZones selection = (Random.Range(0.0f, 1.0f) < 0.5f) ? CardSelectionZones.Left : CardSelectionZones.Right;
            // The fallback position heads to -0.5 or 0.5, while the hand heads to minus or plus
            // CardSwipeXOffset.
            float directionModifier = (selection == CardSelectionZones.Left) ? -0.5f : 0.5f;
            float xDest = (selection == CardSelectionZones.Left) ? -m_GameFeel.CardSwipeXOffset : m_GameFeel.CardSwipeXOffset;
            // Drag timings are seconds as given, not scaled by the swipe timer.
            float startDelay = m_GameFeel.PostLockoutPause;
            m_DeedEffectManager.TimedSwipeSequence
                .Insert(startDelay, m_Hand.DOLocalMoveX(xDest, m_GameFeel.CardSwipeTime))
                .SetEase(m_GameFeel.CardSwipeEase);
            // The fallback tween takes half the swipe time, so with CardSwipeTime 0.6 it reaches
            // its target after 0.3 seconds while the hand is still moving.
            float duration = m_GameFeel.CardSwipeTime * 0.5f;
            m_DeedEffectManager.TimedSwipeSequence
                .Insert(startDelay,
                    DOTween.To(() => { return m_NarrativeInputs.Ref.FallbackPosition.x; },
                                (float v) => { m_NarrativeInputs.Ref.FallbackPosition = new Vector2(v, m_NarrativeInputs.Ref.FallbackPosition.y); },
                                directionModifier,
                                duration)
                );
            // With pause 0.2, swipe 0.6 and post-swipe pause 0.3, DoSwipe fires at 1.1 seconds
            // with the captured side.
            m_DeedEffectManager.TimedSwipeSequence.InsertCallback(
                m_GameFeel.PostLockoutPause + m_GameFeel.CardSwipeTime + m_GameFeel.CardSwipePause,
                () => { DoSwipe(selection); }
            );
        }

        /// <summary>
        /// Submits the side, then zeros the fallback and releases suspension and lockout; the hand
        /// remains until the next ResetSequence.
        /// </summary>
        private void DoSwipe(CardSelectionZones selection)
        {
            m_DeedEffectManager.SetSwiftFootedSwipeSelection(selection);
            m_DeedEffectManager.SuspendTimedSwipe(false);
            Vector2 resetPos = new Vector2(0, 0);
            Services.Get<INarrativeInputs>().FallbackPosition = resetPos;
            m_DeedEffectManager.SetSwipeLockout(false);
        }

        /// <summary>
        /// Converts a designer fraction into seconds, e.g. 0.1 with swipeTimer 5 gives 0.5.
        /// </summary>
        private float AdjustForSwipeTimer(float fraction)
        {
            return m_DeedParams.swipeTimer * fraction;
        }

        /// <summary>
        /// An index of -1 means no current node; otherwise the bearer type is read at that index.
        /// </summary>
        private bool CanStartSequence()
        {
            int nodeIndex = m_GameModel.Ref.CurrentNodeIndex;
            if (nodeIndex == -1)
            {
                return false;
            }

            var bearer = m_NodeManager.Ref.nodeData.bearerType[nodeIndex];
            if (bearer == BearerType.undeterminedReactionInstant)
            {
                return false; // No hand or card with this type of deed
            }
            return true;
        }

        /// <summary>
        /// Re-read from the designer vars on every access.
        /// </summary>
        private SwiftFootedParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.SwiftFooted;
    }
}
