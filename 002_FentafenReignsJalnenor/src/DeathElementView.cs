/*
 * Renders one death entry: its image, localised name, summary and description, with either the
 * revealed or the hidden panel active. Setup stores the ID and the revealed flag and redraws both
 * the content and the panels. Setting IsRevealed later only toggles the panels. The sentinel
 * values none and all clear every field and always show the hidden panel.
 */
using Scaffold;
using Scaffold.UI;
using System;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class DeathElementView : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_RevealedPanel = null;

		[SerializeField]
		private GameObject m_HiddenPanel = null;

		[SerializeField]
		private SVGImage m_DeathImage = null;

		[SerializeField]
		private TMP_Text m_NameLabel = null;

		[SerializeField]
		private TMP_Text m_SummaryLabel = null;

		[SerializeField]
		private TMP_Text m_DescriptionLabel = null;

		[SerializeField]
		private UIComponent m_UIComponent = null;

		private DeathType m_DeathID;

		private bool m_IsRevealed;

		public DeathType DeathID => m_DeathID;

		public bool IsRevealed
		{
			get
			{
				return m_IsRevealed;
			}
			set
			{
				m_IsRevealed = value;
				SyncRevealed();
			}
		}

		public UIComponent UIComponent => m_UIComponent;

		public void Setup(DeathType deathID, bool isRevealed)
		{
			m_DeathID = deathID;
			// The field is written directly so that the panels are synced once, by Sync, after the
			// content.
			m_IsRevealed = isRevealed;
			Sync();
		}

		private void Sync()
		{
			SyncVisual();
			SyncRevealed();
		}

		private void SyncVisual()
		{
			if (m_DeathID == DeathType.none || m_DeathID == DeathType.all)
			{
				m_DeathImage.sprite = null;
				m_NameLabel.Ref()?.SetText("");
				m_SummaryLabel.Ref()?.SetText("");
				m_DescriptionLabel.Ref()?.SetText("");
			}
			else
			{
				// Death images come from the single bearer visual of BearerType.end and are picked
				// by the sprite name containing the death's enum name.
				BearerData.BearerVisual bearerVisual = Services.Get<IGameModel>(false)?.BearerData.BearerVisuals[(int)BearerType.end];
				// Indexing these names by the numeric ID assumes DeathType values match their
				// declaration order.
				string[] deathNames = Enum.GetNames(typeof(DeathType));
				// Array.Find returns the first sprite whose name contains the death's name, or
				// null when none matches.
				Sprite sprite = bearerVisual != null ? Array.Find(bearerVisual.SpriteVariation, (Sprite spr) => spr.name.Contains(deathNames[(int)m_DeathID])) : null;
				if (m_DeathImage != null)
				{
					m_DeathImage.sprite = sprite;
				}
				// Text is looked up by the integer value of the death ID.
				DeathLoc deathLoc = LocalisationUtil.LocalisationManager.GetDeathLoc((int)m_DeathID);
				m_NameLabel.Ref()?.SetText(deathLoc.GetTitle());
				m_SummaryLabel.Ref()?.SetText(deathLoc.GetSummary());
				m_DescriptionLabel.Ref()?.SetText(deathLoc.GetDescription());
			}
		}

		private void SyncRevealed()
		{
			if (m_DeathID == DeathType.none || m_DeathID == DeathType.all)
			{
				m_HiddenPanel.Ref()?.SetActive(true);
				m_RevealedPanel.Ref()?.SetActive(false);
			}
			else
			{
				m_HiddenPanel.Ref()?.SetActive(!m_IsRevealed);
				m_RevealedPanel.Ref()?.SetActive(m_IsRevealed);
			}
		}
	}
}
