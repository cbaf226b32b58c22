/*
 * Cross-fades the background between two layer sets: the front set on screen and a back set being
 * prepared. Sprites from the background manager are stored as a pending request. Update copies
 * that request into the back buffer, fades the back in and the front out over m_Duration, then
 * swaps the two roles and clears the old front. A blend in progress always finishes before the
 * next request is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scaffold;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
	public class BackgroundView : MonoBehaviour
	{
		private ServiceRef<BackgroundManager> m_BackgroundManager;

		[Min(0)]
		[SerializeField] private float m_Duration = 0.7f;

		/// <summary>
		/// Pending sprites; each new request replaces the previous one, so only the latest is
		/// applied.
		/// </summary>
		private readonly List<Sprite> m_Request = new List<Sprite>();

		[SerializeField] private BgLayers m_Buffer0;
		[SerializeField] private BgLayers m_Buffer1;

		/// <summary>
		/// False means Buffer1 is the front and Buffer0 the back; flipping it after each blend
		/// swaps the two.
		/// </summary>
		private bool m_BufferToggle;
		private float m_Blend;
		private bool m_IsBlending;
		private bool m_IsRequested;

		#region Unity

		protected void Start()
		{
			if (m_BackgroundManager.Ref != null) {
				m_BackgroundManager.Ref.BackgroundChanged += BackgroundManager_BackgroundChanged;
			}

			var front = GetFrontBuffer();
			var back = GetBackBuffer();

			back.m_CanvasGroup
				.Ref()?.SetAlpha(0f);

			front.m_CanvasGroup
				.Ref()?.SetAlpha(1f);


			if (m_BackgroundManager.Ref?.Layers is null == false) {
				AddRequest(m_BackgroundManager.Ref.Layers);
			}
		}

		protected void OnDestroy()
		{
			if (m_BackgroundManager.HasRef) {
				m_BackgroundManager.Ref.BackgroundChanged -= BackgroundManager_BackgroundChanged;
			}
		}

		protected void Update()
		{
			if (m_IsBlending) {
				ProcessBlend();
				return;
			}

			if (m_IsRequested) {
				ProcessRequest();
			}
		}

		#endregion

		#region Callbacks

		private void BackgroundManager_BackgroundChanged(IEnumerable<Sprite> images) {
			AddRequest(images);
		}

		#endregion

		#region Methods

		private void AddRequest(IEnumerable<Sprite> images) {
			m_Request.Clear();
			
			// A null sprite list still counts as a request and ends with all back layers switched
			// off.
			if ( (images is null) == false) {
				m_Request.AddRange(images);
			}

			m_IsRequested = true;
		}

		private void ProcessBlend() {
			float blend;

			if (m_Duration > 0f) {
				float speed = 1f / m_Duration;
				// Example: with m_Duration 0.7 and a 1/60 s frame, m_Blend rises about 0.024 per
				// frame and reaches 1 after about 42 frames; a zero duration completes in one
				// frame.
				m_Blend = Mathf.Clamp(m_Blend + Time.deltaTime * speed, 0f, 1f);
			} else {
				m_Blend = 1f;
			}

			blend = Mathf.SmoothStep(0f, 1f, m_Blend);

			BgLayers front = GetFrontBuffer();
			BgLayers back = GetBackBuffer();
			
			back.m_CanvasGroup
				.Ref()?.SetAlpha(blend);

			front.m_CanvasGroup
				.Ref()?.SetAlpha(1f - blend);

			if (m_Blend >= 1f) {
				m_IsBlending = false;
				// The buffer that just faded in becomes the front; the local front variable still
				// refers to the old one, which is emptied below.
				m_BufferToggle = !m_BufferToggle;

				foreach (SVGImage layer in front.m_Layers) {
					layer.sprite = null;
					layer.gameObject.SetActive(false);
				}
			}
		}

		private void ProcessRequest() {
			BgLayers back = GetBackBuffer();

			for (int i = 0; i < back.m_Layers.Length; ++i) {
				// Layer i gets sprite i; sprites beyond the layer count are ignored, and layers
				// without a sprite are hidden.
				Sprite sprite = m_Request.ElementAtOrDefault(i);

				back.m_Layers[i].sprite = sprite;
				back.m_Layers[i].gameObject.SetActive(sprite != null);
			}
			
			m_Request.Clear();
			m_IsRequested = false;
			m_IsBlending = true;
			m_Blend = 0f;
		}

		private BgLayers GetFrontBuffer() {
			if (m_BufferToggle) {
				return m_Buffer0;
			}

			return m_Buffer1;
		}

		private BgLayers GetBackBuffer() {
			if (m_BufferToggle) {
				return m_Buffer1;
			}

			return m_Buffer0;
		}

		#endregion

		#region System/Internal

		[Serializable]
		private struct BgLayers
		{
			public CanvasGroup m_CanvasGroup;
			public SVGImage[] m_Layers;
		}

		#endregion
	}
}
