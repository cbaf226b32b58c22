/*
 * Displays an objective card with a frame and up to three rating stars. Frame sprites and on/off
 * star sprites come from DeedEffectManager. The rating is either passed in by the caller or read
 * from the current game's ObjectiveRatings at m_ObjectiveIndex. Every rating change goes through
 * SetRating. Visual-only overrides leave m_NumStars untouched, so NumStars and GetRandomStar keep
 * reflecting the stored rating. HighlightStar relies on m_Feel, which is only set in Start.
 */
using System.Collections.Generic;
using DG.Tweening;
using Scaffold;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class ObjectiveCardView : BasicCardView
	{
		// Serialized Fields ----------------------------------------------------------------------

		[SerializeField] private ObjectiveFrame m_FrameType;
		[SerializeField] private SVGImage m_FrameImage;
		[SerializeField] private Transform m_RatingParent;
		[SerializeField] private List<SVGImage> m_RatingStars;

		// Runtime Fields -------------------------------------------------------------------------

		// Services -----------

		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<DeedEffectManager> m_DeedEffectManager;
		private ServiceRef<DesignerVarsComponent> m_DesignerVars;

		// Component Accessors -----------

		private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;

		// Other Fields -----------

		private RunReviewParameters m_Feel;

		/// <summary>
		/// Index into the current game's ObjectiveRatings; defaults to 1 until a caller sets
		/// ObjectiveIndex.
		/// </summary>
		private int m_ObjectiveIndex = 1;
		/// <summary>
		/// Stored rating; OverrideStarRating changes the sprites but not this value.
		/// </summary>
		private int m_NumStars;

		// Awake / Start / OnDestroy ------------------------------------------------------------
		private void Start()
		{
			m_Feel = m_GameFeel.RunReview;
		}
		
		// Properties -----------------------------------------------------------------------------

		public int ObjectiveIndex { get => m_ObjectiveIndex; set => m_ObjectiveIndex = value; }
		public int NumStars => m_NumStars;

		// Methods --------------------------------------------------------------------------------

		public Transform GetRandomStar()
		{
			// Integer Random.Range excludes its maximum, so with 2 stars it picks index 0 or 1,
			// both lit; with 0 stars Range(0, 0) returns 0, giving the first star.
			int indexToReturn = UnityEngine.Random.Range(0, m_NumStars);
			return m_RatingStars[indexToReturn].transform;
		}

		public void Init()
		{
			SetFrame(m_FrameType);
			// Reapplies the stored frame and rating to the visuals, also storing the rating again.
			SetRating(m_NumStars, false);
		}

		public void SetFrame(ObjectiveFrame frameType)
		{
			m_FrameType = frameType;
			m_FrameImage.sprite = m_DeedEffectManager.Ref.GetFrameSprite(m_FrameType);
		}

		public void ShowStarRating(bool visible = true)
		{
			m_RatingParent.gameObject.SetActive(visible);
		}

		public void RefreshStarRating(int numStars = -1)
		{
			// -1 is the sentinel for "read the rating from the game model".
			if (numStars != -1)
			{
				SetRating(numStars);
			}
			else
			{
				int newRatingStars = m_GameModel.Ref.CurrentGame.ObjectiveRatings[m_ObjectiveIndex];
				SetRating(newRatingStars);
			}    
		}

		public void OverrideStarRating(int rating)
		{
			// Changes only the visuals; NumStars keeps its previous value.
			SetRating(rating, true);
		}

		public void ShowFrame(bool visible = true)
		{
			m_FrameImage.SetEnabled(visible);
		}

		public void HighlightStar(int starIndex)
		{
			SVGImage iconImage = m_RatingStars[starIndex];
			iconImage.sprite = m_DeedEffectManager.Ref.StarOn;
			// The punch is scaled by the star's current scale, with size and duration taken from
			// the run-review feel settings.
			iconImage.transform.DOPunchScale(iconImage.transform.localScale * m_Feel.StarUnpackScale, m_Feel.StarUnpackDuration);
		}

		private void SetRating(int numStars, bool setVisualWithoutUpdating = false)
		{
			// With no stars configured nothing happens, and the stored rating is not updated
			// either.
			if (m_RatingStars.Count == 0)
				return;

			if (!setVisualWithoutUpdating)
				m_NumStars = numStars;

			// Always touches three slots, so the list must hold at least three stars.
			for(int i = 0; i < 3; ++i)
			{
				// Star i is lit when i < numStars: 2 lights stars 0 and 1 and leaves 2 off; 3 or
				// more lights all of them, and 0 or less lights none.
				m_RatingStars[i].sprite = (i > numStars - 1) ? m_DeedEffectManager.Ref.StarOff : m_DeedEffectManager.Ref.StarOn;
			}
		}
	}
}
