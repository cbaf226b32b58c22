/*
 * Animates the song puzzle's lute header with DOTween and coroutines. Reset hides the icons, moves
 * the header to its start position and makes the strings and soundhole transparent. Show plays the
 * intro fades and slide, and Hide fades the strings and soundhole out. SetIcons asks the song
 * puzzle view model for an icon set ID and a voice, reveals that set's sprites one at a time, then
 * plays a sound or speech for that voice. Timings come from the song-puzzle designer parameters.
 */
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;


namespace Fentafen.Reigns.Jalnenor {
	public class SongPuzzleLuteHeader : MonoBehaviour {

		[System.Serializable]
		public class HeaderSpriteInfo {
			public string ID;
			public List<Sprite> Sprites;
		}

		[SerializeField]
		private List<Image> m_Strings = null;

		[SerializeField]
		private SVGImage m_Soundhole = null;

		[SerializeField]
		private List<Transform> m_Icons = null;

		[SerializeField]
		private List<HeaderSpriteInfo> m_HeaderSprites = null;

		[SerializeField]
		private Transform m_LuteStart = null;

		[SerializeField]
		private Transform m_MoveTarget = null;

		[SerializeField]
		private SoundEffect m_LuteIntro = null;

		[SerializeField]
		private SoundEffect m_MagicDoor = null;

		/// <summary>
		/// This view model is fetched once in Start rather than through a ServiceRef, so SetIcons
		/// relies on Start having run.
		/// </summary>
		SongPuzzleViewModel m_SongPuzzleVM;
		ServiceRef<SpeechManager> m_SpeechManager;
		ServiceRef<DesignerVarsComponent> m_DesignerVars;


		void Start() {
			m_SongPuzzleVM = Services.Get<SongPuzzleViewModel>();
		}


		public void Reset() {
			foreach (Transform icon in m_Icons) {
				icon.gameObject.SetActive(false);
			}
			// Here transform is this component's own transform, not an icon from the loop above.
			transform.localPosition = m_LuteStart.localPosition;
			// The first string's colour is the template, so every string gets its RGB with alpha
			// 0. m_Strings must hold at least one image.
			Color stringColor = m_Strings[0].color;
			stringColor.a = 0f;
			foreach (Image image in m_Strings) {
				image.color = stringColor;
			}
			Color soundHoleColor = m_Soundhole.color;
			soundHoleColor.a = 0f;
			m_Soundhole.color = soundHoleColor;
		}


		public void Show() {
			StartCoroutine(IntroCoroutine());
		}


		public void Hide() {
			foreach (Image image in m_Strings) {
				image.DOFade(0f, m_GameFeel.UIElementFadeDuration);
			}
			m_Soundhole.DOFade(0f, m_GameFeel.UIElementFadeDuration);
		}


		public void SetIcons(string dialogue) {
			string headerIconID = m_SongPuzzleVM.GetLuteHeaderIconsID();
			var bearer = m_SongPuzzleVM.GetLuteHeaderVoice();
			StartCoroutine(SetHeaderIcons(headerIconID, dialogue, bearer));
		}


		/// <summary>
		/// A null effect is ignored.
		/// </summary>
		public void DoPuzzleResultSFX(SoundEffect sfx) {
			sfx?.Play(null);
		}


		IEnumerator IntroCoroutine() {
			yield return new WaitForSeconds(m_GameFeel.introInitialPause);
			m_Soundhole.DOFade(1f, m_GameFeel.soundHoleFadeTime);

			// Strings start fading in halfway through the soundhole fade, each waiting
			// stringIntroSpacer after the previous one. With three strings, the move therefore
			// starts three spacers later.
			yield return new WaitForSeconds(m_GameFeel.soundHoleFadeTime * 0.5f);
			foreach (Image image in m_Strings) {
				image.DOFade(1f, m_GameFeel.stringFadeTime);
				yield return new WaitForSeconds(m_GameFeel.stringIntroSpacer);
			}

			Sequence headerMove = DOTween.Sequence();
			// Only Y is tweened toward the move target, and the coroutine then waits out the move
			// time.
			headerMove.Insert(0, transform.DOLocalMoveY(m_MoveTarget.localPosition.y, m_GameFeel.stringMoveTime).SetEase(m_GameFeel.stringMoveEase));
			yield return new WaitForSeconds(m_GameFeel.stringMoveTime);
		}


		IEnumerator SetHeaderIcons(string iconsID, string dialogue, BearerType bearerType) {
			foreach (Transform icon in m_Icons) {
				icon.gameObject.SetActive(false);
			}

			// Takes the first sprite set whose ID matches. An unknown ID leaves every icon hidden
			// and also skips the voice step below.
			var headerSprites = m_HeaderSprites.FirstOrDefault(x => x.ID == iconsID);
			if (headerSprites == null) {
				yield break;
			}

			List<Sprite> sprites = headerSprites.Sprites;

			int index = 0;
			// Sprite i goes to icon i, so a set must not hold more sprites than m_Icons has
			// entries. Each icon gets a punch scale with vibrato 10 and elasticity 1.
			foreach (var sprite in sprites) {
				m_Icons[index].gameObject.SetActive(true);
				m_Icons[index].GetComponent<SVGImage>().sprite = sprite;
				m_Icons[index].DOPunchScale(Vector3.one * m_GameFeel.punchScaleAmount, m_GameFeel.punchScaleDuration, 10, 1f);
				index++;
				yield return new WaitForSeconds(m_GameFeel.headerIconSpacingPause);
			}

			//vo override
			if (bearerType == BearerType.Burrwitch) {
				m_MagicDoor.Play(null);
			} else if (bearerType != BearerType.none) {
				m_SpeechManager.Ref.Speak(dialogue, bearerType);
			}
			yield return null;
		}

		SongPuzzleParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.SongPuzzle;
	}
}
