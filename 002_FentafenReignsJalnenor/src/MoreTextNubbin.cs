/*
 * Animates a text label as a cycling run of dots. Update adds up frame time until it reaches the
 * song-puzzle interval from the designer vars, then writes 0, 1, 2 or 3 dots and advances the
 * count modulo 4. OnEnable clears the label and restarts the cycle.
 */
using Scaffold;
using Scaffold.Audio;
using TMPro;
using UnityEngine;


namespace Fentafen.Reigns.Jalnenor {
	public class MoreTextNubbin : MonoBehaviour {

		[SerializeField]
		TextMeshProUGUI m_MoreTextNubbinTMP = null;

		float m_Timer;
		int m_IndicatorCount;

		ServiceRef<DesignerVarsComponent> m_DesignerVars;

		void Start() {
			m_Timer = 0f;
			m_IndicatorCount = 0;
		}

		void Update() {
			m_Timer += Time.deltaTime;
			if (m_Timer < m_GameFeel.SongPuzzle.moreTextNubbinUpdate) {
				return;
			}
			string textMsg = "";
			for (int index = 1; index <= m_IndicatorCount; index++) {
				textMsg += ".";
			}
			m_MoreTextNubbinTMP.text = textMsg;
			m_IndicatorCount++;
			// After three dots the count wraps to 0, so the next tick writes an empty string and
			// the cycle starts over.
			m_IndicatorCount %= 4;
			m_Timer = 0f;
		}

		void OnEnable() {
			m_Timer = 0f;
			m_IndicatorCount = 0;
			m_MoreTextNubbinTMP.text = "";
		}

		GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
	}
}
