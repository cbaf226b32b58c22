/*
 * Builds a credits list and scrolls it by writing the scroll rect's velocity every frame. Awake
 * fills the holder from the credits data. OnEnable jumps to the top, starts a pause and listens to
 * the navigate input, whose callback records the direction and active state for Update. Update
 * chooses a target speed: zero during the pause, and boosted while navigating. It then eases the
 * current speed toward that target, or copies the drag velocity while the user drags, and clamps
 * the speed at either end.
 */
using Scaffold;
using Scaffold.Bindings;
using Scaffold.Debug;
using Scaffold.Input;
using Scaffold.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsCreditsScreenView : SettingsScreenBaseView {
		[SerializeField]
		private float m_PauseDuration = 1f;

		[SerializeField]
		private float m_Speed = 1f;

		[SerializeField]
		private CreditsData m_CreditsData = null;

		[SerializeField]
		private UIScrollRect m_Scroller = null;

		[SerializeField]
		private UIDraggable m_IsDragging = null;

		[SerializeField]
		private Transform m_CreditsHolder = null;

		[SerializeField]
		private TextView m_RolePrefab = null;

		[SerializeField]
		private TextView m_HeaderPrefab = null;

		[SerializeField]
		private TextView m_PersonPrefab = null;

		[SerializeField]
		private GameObject m_SpacerPrefab = null;

		[SerializeField]
		private InputActionRef m_NavigateAction = null;

		/// <summary>
		/// Time.time before which the target speed is zero. Navigating and dragging keep pushing it
		/// forward, so auto-scroll resumes only one pause after input ends.
		/// </summary>
		private float m_PauseUntil;
		/// <summary>
		/// Velocity last written to the scroller. It carries over between frames so changes are
		/// eased rather than instant.
		/// </summary>
		private float m_CurrentSpeed;
		private float m_NavigationSpeed;
		private bool m_IsNavigating = false;
		private UnityEngine.InputSystem.InputAction m_LastNavigateAction;


		protected void Awake() {
			Populate();
		}


		protected void OnEnable() {
			m_NavigateAction.RegisterPerformed(NavigateAction_Performed);
			// Vertical normalised position 1 is the end that Update treats as the top.
			m_Scroller.NormalisedPosition = new Vector2(0, 1f);
			m_PauseUntil = Time.time + m_PauseDuration;
			m_CurrentSpeed = 0;
			m_NavigationSpeed = 0;
		}


		protected void OnDisable() {
			m_NavigateAction.UnregisterPerformed(NavigateAction_Performed);
		}


		private void Update() {
			bool atTopEnd = m_Scroller.isActiveAndEnabled && m_Scroller.VerticalNormalisedPosition >= 1f;
			bool atBottomEnd = m_Scroller.isActiveAndEnabled && m_Scroller.VerticalNormalisedPosition <= 0f;
			float desiredSpeed = m_Speed;
			// The easing rate per second follows the current speed, kept between 500 and 1000. For
			// example, speed 200 gives 500, speed 800 gives 800 and speed 1500 gives 1000.
			float maxCurrentSpeedDelta = Mathf.Clamp(Mathf.Abs(m_CurrentSpeed), 500f, 1000f);

			//if our time hasn't hit, don't move
			if (Time.time < m_PauseUntil) {
				desiredSpeed = 0f;
			}
			// A released stick is reported as canceled rather than performed, so stop navigating once
			// the action is no longer actuated.
			if (m_IsNavigating && m_LastNavigateAction != null
				&& m_LastNavigateAction.phase != UnityEngine.InputSystem.InputActionPhase.Performed
				&& m_LastNavigateAction.phase != UnityEngine.InputSystem.InputActionPhase.Started) {
				m_IsNavigating = false;
			}
			//if we navigate, override and go faster - and reset the pause
			if (m_IsNavigating) {
				// For example, with m_Speed 1 and a navigate y of 0.5, the target is 7.5. The rate
				// is raised to 1000 so the speed can change direction quickly.
				desiredSpeed = m_NavigationSpeed * m_Speed * 15f;
				maxCurrentSpeedDelta = 1000f;
				m_PauseUntil = Time.time + m_PauseDuration;
			}

			//if we're holding, match speed and reset the pause
			if (m_IsDragging.Ref()?.IsDragging ?? false) {
				// While dragging, the speed mirrors the scroller's own velocity, clamped to plus
				// or minus 15 times m_Speed, so auto-scroll continues smoothly after release. The
				// early return avoids overwriting the drag velocity.
				m_CurrentSpeed = m_Scroller.Velocity.y;
				m_CurrentSpeed = Mathf.Clamp(m_CurrentSpeed, -m_Speed * 15f, m_Speed * 15f);
				m_PauseUntil = Time.time + m_PauseDuration;
				return;
			}

			// The easing uses unscaled delta time, while the pause check uses scaled Time.time.
			m_CurrentSpeed = Mathf.MoveTowards(m_CurrentSpeed, desiredSpeed, Time.unscaledDeltaTime * maxCurrentSpeedDelta);
			// At the top end, negative speeds become 0, and at the bottom end, positive ones do.
			// Only velocity of one sign is written at each end.
			if (atTopEnd) {
				m_CurrentSpeed = Mathf.Max(0, m_CurrentSpeed);
			} else if (atBottomEnd) {
				m_CurrentSpeed = Mathf.Min(0, m_CurrentSpeed);
			}
			m_Scroller.Velocity = new Vector2(0f, m_CurrentSpeed);
			Watches.Add("Target Speed", $"{desiredSpeed:F2}");
			Watches.Add("Current Speed", $"{m_CurrentSpeed:F2}");
			Watches.Add("IsDragging", $"{m_IsDragging}");
			Watches.Add("Pause Until", $"{m_PauseUntil:F2} ({Time.time - m_PauseUntil:F2})");
		}


		private void Populate() {
			// Clears anything already under the holder so the list is built only from the credits
			// data.
			foreach (Transform child in m_CreditsHolder) {
				Destroy(child.gameObject);
			}

			string role;
			string[] people;
			for (int index = 0; index < m_CreditsData.NumItems; index++) {
				if (m_CreditsData.TryGetCredit(index, out role, out people)) {
					// An entry with no people becomes a header. Otherwise it becomes a role line
					// followed by one line per person, in order.
					if (people.Length == 0) {
						TextView header = Instantiate(m_HeaderPrefab, m_CreditsHolder);
						header.name = "Header: " + role;
						header.SetText(role);
					} else {
						TextView roleView = Instantiate(m_RolePrefab, m_CreditsHolder);
						roleView.name = "Role: " + role;
						roleView.SetText(role);
						foreach (string person in people) {
							TextView personView = Instantiate(m_PersonPrefab, m_CreditsHolder);
							personView.name = "Name: " + person;
							personView.SetText(person);
						}
					}
				}
			}
		}


		private void NavigateAction_Performed(UnityEngine.InputSystem.InputAction.CallbackContext context) {
			if (!context.performed) {
				return;
			}
			// Update keeps this action so it can notice a release, which arrives as a canceled
			// phase rather than through this callback.
			m_LastNavigateAction = context.action;
#pragma warning disable CA1062 // Validate arguments of public methods
			// The input is negated, so the stick's y and the scroll speed take opposite signs.
			// Values within 0.2 of zero end navigation.
			Vector2 navigateValue = -context.ReadValue<Vector2>();
#pragma warning restore CA1062 // Validate arguments of public methods
			float yValue = navigateValue.y;
			if (yValue < -0.2f || yValue > 0.2f) {
				m_IsNavigating = true;
				m_NavigationSpeed = navigateValue.y;
			} else {
				m_IsNavigating = false;
			}
		}
	}
}
