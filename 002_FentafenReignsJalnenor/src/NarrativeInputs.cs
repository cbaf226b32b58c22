/*
 * Turns pointer, touch, analogue-axis, digital-axis and confirm input actions into one horizontal
 * card position in the range -0.5 to 0.5, a Left, Centre or Right zone, and a one-frame selected
 * zone. The action callbacks write the latest device readings into m_Inputs and the driven
 * position into m_State. Each Update rebuilds m_Results from m_State, or from the fallback
 * position when the position is near zero or input is locked out. It then consumes any pending
 * confirm and applies a deferred position reset. Listeners exist only while activated, and
 * activation, deactivation and input-layer changes all clear the three state structs.
 */
using Scaffold;
using Scaffold.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
	[ScriptExecutionOrder(-100)]
	public class NarrativeInputs : LifecycleBehaviour, INarrativeInputs
	{
		#region Fields

		/// <summary>
		/// Last raw reading per device. Each handler zeroes the other devices' entries, so the
		/// change checks compare only against that device's own last value. m_IsTouched gates
		/// touch-drag updates between press and release.
		/// </summary>
		private struct Inputs
		{
			public Vector2 m_PointerPosition;
			public Vector2 m_TouchPosition;
			public Vector2 m_TouchStartPosition;
			public bool m_IsTouched;
			public float m_AnaloguePosition;
			public float m_DigitalPosition;
			public bool m_IsConfirm;
		}

		[SerializeField]
		private InputActionLayer m_Layer;

		[SerializeField]
		private InputActionRef m_PointerPositionAction;

		[SerializeField]
		private InputActionRef m_TouchPositionAction;

		[SerializeField]
		private InputActionRef m_TouchPressedAction;

		[SerializeField]
		private InputActionRef m_AnaloguePositionAction;

		[SerializeField]
		private InputActionRef m_DigitalPositionAction;

		[SerializeField]
		private InputActionRef m_ConfirmAction;

		public delegate Vector2 PositionModifierDelegate(Vector2 position);

		private ServiceRef<IInputManager> m_InputManager;

		private Inputs m_Inputs;

		/// <summary>
		/// Output of the last Update, rebuilt from default every frame, so SelectedZone and
		/// HasSelection hold for one frame only.
		/// </summary>
		private struct Results
		{
			public bool m_IsSticky;
			public float m_Position;
			public CardSelectionZones m_Zone;
			public CardSelectionZones m_SelectedZone;
		}

		/// <summary>
		/// Position driven by the handlers and kept across frames. m_ResetPosition defers zeroing
		/// until Update has reported the position once.
		/// </summary>
		private struct State
		{
			public float m_Position;
			public bool m_IsSticky;
			public bool m_ResetPosition;
		}

		private State m_State;
		private Results m_Results;

		/// <summary>
		/// Stamped with Time.time by most handlers; analogue cancel and touch start leave it
		/// unchanged.
		/// </summary>
		private float m_LastInteractionTime;
		/// <summary>
		/// Only the x component of the value given to FallbackPosition is kept; y is discarded.
		/// </summary>
		private float m_FallbackPosition;
		private bool m_PlayerInputLockedOut;

		/// <summary>
		/// The Min attribute keeps the inspector value from going negative.
		/// </summary>
		[SerializeField]
		[Min(0.0f)]
		private float m_MinSwipeDistance = 0.2f;

		[SerializeField]
		[Min(0.0f)]
		private float m_MaxSwipeDuration = 0.3f;
		#endregion

		#region Methods

		protected override void OnAwake()
		{
			base.OnAwake();

			Services.Register<INarrativeInputs>(this);
			Services.Register(this);
		}

		protected override void OnStart()
		{
			base.OnStart();

			var inputManager = m_InputManager.Ref;

			inputManager.LayerChanged += InputManager_LayerChanged;
		}

		protected override void OnDestroyed()
		{
			base.OnDestroyed();

			Services.Unregister<INarrativeInputs>(this);
			Services.Unregister(this);

			var inputManager = m_InputManager.Ref;

			inputManager.LayerChanged -= InputManager_LayerChanged;
		}

		/// <summary>
		/// Listeners are attached first, and all state is then cleared so nothing from before
		/// activation leaks into the first Update.
		/// </summary>
		protected override void OnActivated()
		{
			base.OnActivated();

			m_PointerPositionAction.RegisterListeners(null, PointerPosition_Performed, null);
			m_TouchPositionAction.RegisterListeners(TouchPosition_Started, TouchPosition_Performed, TouchPosition_Cancelled);
			m_TouchPressedAction.RegisterListeners(null, TouchPressed_Performed, TouchPressed_Canceled);
			m_AnaloguePositionAction.RegisterListeners(null, AnaloguePosition_Performed, AnaloguePosition_Cancelled);
			m_DigitalPositionAction.RegisterListeners(null, DigitalPosition_Performed, null);
			m_ConfirmAction.RegisterListeners(null, Confirm_Performed, null);

			m_Inputs = default;
			m_State = default;
			m_Results = default;
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();

			m_PointerPositionAction.UnregisterListeners(null, PointerPosition_Performed, null);
			m_TouchPositionAction.UnregisterListeners(TouchPosition_Started, TouchPosition_Performed, TouchPosition_Cancelled);
			m_TouchPressedAction.UnregisterListeners(null, TouchPressed_Performed, TouchPressed_Canceled);
			m_AnaloguePositionAction.UnregisterListeners(null, AnaloguePosition_Performed, AnaloguePosition_Cancelled);
			m_DigitalPositionAction.UnregisterListeners(null, DigitalPosition_Performed, null);
			m_ConfirmAction.UnregisterListeners(null, Confirm_Performed, null);

			m_Inputs = default;
			m_State = default;
			m_Results = default;
		}

		/// <summary>
		/// Handlers run between frames and only record input. This method turns that input into the
		/// results the properties expose.
		/// </summary>
		protected void Update()
		{
			m_Results = default;

			// A zero position means no device is steering, so the card sits at the fallback.
			// Lockout also forces the fallback.
			m_Results.m_Position = Mathf.Approximately(m_State.m_Position, 0.0f) || m_PlayerInputLockedOut ? m_FallbackPosition : m_State.m_Position;
			m_Results.m_Zone = PositionToZone(m_Results.m_Position);

			// A confirm selects only in a side zone and when not locked out. A confirm in Centre
			// is consumed below without selecting.
			if (m_Inputs.m_IsConfirm)
			{
				switch (m_Results.m_Zone)
				{
					case CardSelectionZones.Left:
					case CardSelectionZones.Right:
					{
						if (!m_PlayerInputLockedOut)
						{
							// If the conditional chain yields null, comparing with false fails, so
							// no selection is made without an event system.
							var isPointerOverUI = EventSystem.current.Ref()?.IsPointerOverGameObject();
							if (isPointerOverUI == false)
							{
								m_Results.m_SelectedZone = m_Results.m_Zone;
							}
						}

						break;
					}
				}
			}

			m_Results.m_IsSticky = m_State.m_IsSticky;

			// The confirm flag is consumed here so one press selects at most once.
			m_Inputs.m_IsConfirm = false;

			// The reset runs after the results are built, so the confirmed position is still
			// reported this frame; the next frame falls back.
			if (m_State.m_ResetPosition)
			{
				m_State.m_Position = 0.0f;
				m_State.m_ResetPosition = false;
			}
		}

		public CardSelectionZones Zone
		{
			get => m_Results.m_Zone;
		}

		public Vector2 Position
		{
			get => new Vector2(m_Results.m_Position, 0.0f);
		}

		public bool HasSelection
		{
			get => m_Results.m_SelectedZone != CardSelectionZones.None;
		}

		public CardSelectionZones SelectedZone
		{
			get => m_Results.m_SelectedZone;
		}

		public float TimeSinceInteraction
		{
			get => Time.time - m_LastInteractionTime;
		}

		public Vector2 FallbackPosition
		{
			get => new Vector2(m_FallbackPosition, 0.0f);
			set => m_FallbackPosition = value.x;
		}

		public bool PlayerInputLockedOut
		{
			get => m_PlayerInputLockedOut;
			set => m_PlayerInputLockedOut = value;
		}

		public void SetActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}

		/// <summary>
		/// Switching layers drops any touch in progress, any pending confirm and any driven
		/// position.
		/// </summary>
		private void InputManager_LayerChanged(InputActionLayer layer)
		{
			m_Inputs = default;
			m_State = default;
			m_Results = default;
		}

		private void PointerPosition_Performed(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;

			var raw = context.ReadValue<Vector2>();
			var position = NormalisePointerPosition(raw);

			// An unchanged reading is ignored. Because other handlers zero the stored pointer
			// position, the first pointer reading after another device's input is taken even if
			// the pointer has not moved.
			if (raw.Approximately(m_Inputs.m_PointerPosition) == false)
			{
				m_Inputs.m_PointerPosition = raw;
				m_Inputs.m_AnaloguePosition = 0.0f;
				m_Inputs.m_DigitalPosition = 0.0f;
				m_Inputs.m_TouchPosition = Vector2.zero;
				m_State.m_Position = position.x;
				m_State.m_IsSticky = false;
			}
		}

		private void TouchPosition_Started(InputAction.CallbackContext context)
		{
		}

		private void TouchPosition_Performed(InputAction.CallbackContext context)
		{
			// Drag positions count only between a press and its release, since they are offsets
			// from the press point.
			if (m_Inputs.m_IsTouched == false)
			{
				return;
			}

			m_LastInteractionTime = Time.time;

			var raw = context.ReadValue<Vector2>();
			var position = NormaliseTouchPosition(raw);

			if (raw.Approximately(m_Inputs.m_TouchPosition) == false)
			{
				m_Inputs.m_PointerPosition = Vector2.zero;
				m_Inputs.m_AnaloguePosition = 0.0f;
				m_Inputs.m_DigitalPosition = 0.0f;
				m_Inputs.m_TouchPosition = raw;
				m_State.m_Position = position.x;
				m_State.m_IsSticky = false;
			}
		}

		private void TouchPosition_Cancelled(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;
		}

		private void TouchPressed_Performed(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;

			var raw = m_TouchPositionAction.ReadValue<Vector2>();

			// The press point is recorded only on the first press, so later press events keep
			// measuring from the original start.
			if (m_Inputs.m_IsTouched == false)
			{
				m_Inputs.m_TouchStartPosition = raw;
			}

			var position = NormaliseTouchPosition(raw);

			m_Inputs.m_PointerPosition = Vector2.zero;
			m_Inputs.m_AnaloguePosition = 0.0f;
			m_Inputs.m_DigitalPosition = 0.0f;
			m_Inputs.m_TouchPosition = raw;
			m_State.m_Position = position.x;
			m_State.m_IsSticky = false;
			m_Inputs.m_IsTouched = true;
		}

		/// <summary>
		/// Releasing confirms at the final drag offset. A release near the start point lands in
		/// Centre and selects nothing; after Update reports it, the position resets.
		/// </summary>
		private void TouchPressed_Canceled(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;

			var raw = m_TouchPositionAction.ReadValue<Vector2>();
			var position = NormaliseTouchPosition(raw);

			m_Inputs.m_PointerPosition = Vector2.zero;
			m_Inputs.m_AnaloguePosition = 0.0f;
			m_Inputs.m_DigitalPosition = 0.0f;
			m_Inputs.m_TouchPosition = Vector2.zero;
			m_Inputs.m_IsTouched = false;
			m_Inputs.m_IsConfirm = true;
			m_State.m_Position = position.x;
			m_State.m_IsSticky = false;
			m_State.m_ResetPosition = true;
		}

		private void AnaloguePosition_Performed(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;

			var raw = context.ReadValue<float>();
			// A raw axis value of 1 maps to 0.5, the far edge of the card range.
			var position = raw * 0.5f;

			if (Mathf.Approximately(raw, m_Inputs.m_AnaloguePosition) == false)
			{
				m_Inputs.m_PointerPosition = Vector2.zero;
				m_Inputs.m_AnaloguePosition = raw;
				m_Inputs.m_DigitalPosition = 0.0f;
				m_Inputs.m_TouchPosition = Vector2.zero;
				m_State.m_Position = position;
				m_State.m_IsSticky = false;
			}
		}

		/// <summary>
		/// Zeroing the position lets Update fall back once the stick is released.
		/// </summary>
		private void AnaloguePosition_Cancelled(InputAction.CallbackContext context)
		{
			m_Inputs.m_AnaloguePosition = 0.0f;
			m_State.m_Position = 0.0f;
		}

		/// <summary>
		/// Steps through zones by presses. For example, from Centre a right press moves the card to
		/// 0.5 as sticky; the next Update reports Right. A second right press confirms, and a left
		/// press returns the card to the middle.
		/// </summary>
		private void DigitalPosition_Performed(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;

			var raw = context.ReadValue<float>();
			var position = raw * 0.5f;

			m_Inputs.m_PointerPosition = Vector2.zero;
			m_Inputs.m_AnaloguePosition = 0.0f;
			m_Inputs.m_DigitalPosition = raw;
			m_Inputs.m_TouchPosition = Vector2.zero;

			var inputLeft = position < 0.0f;
			var inputRight = position > 0.0f;
			// These read the previous Update's results, not the current state.
			var zoneIsSticky = m_Results.m_IsSticky;
			var zonePositionFarLeft = m_Results.m_Position <= -0.5f;
			var zonePositionFarRight = m_Results.m_Position >= 0.5f;

			switch (m_Results.m_Zone)
			{
				// A press against the current side cancels the lean and returns to the middle.
				case CardSelectionZones.Left when inputRight:
				case CardSelectionZones.Right when inputLeft:
				{
					m_Inputs.m_IsConfirm = false;
					m_State.m_Position = 0.0f;
					m_State.m_IsSticky = false;
					m_State.m_ResetPosition = true;

					break;
				}
				// A non-sticky card already at the far edge, for example pushed there by the
				// pointer, confirms on the first press in that direction.
				case CardSelectionZones.Left when  inputLeft && !zoneIsSticky && zonePositionFarLeft:
				case CardSelectionZones.Right when inputRight && !zoneIsSticky && zonePositionFarRight:
				{
					m_Inputs.m_IsConfirm = true;
					m_State.m_Position = position;
					m_State.m_ResetPosition = true;

					break;
				}
				// The card was moved to this side by an earlier press, so this press confirms.
				case CardSelectionZones.Left when inputLeft && zoneIsSticky:
				case CardSelectionZones.Right when inputRight && zoneIsSticky:

				{
					m_Inputs.m_IsConfirm = true;
					m_State.m_Position = position;
					m_State.m_ResetPosition = true;

					break;
				}
				// Covers Centre, None and a zero reading. The card moves to the pressed side, or
				// to 0 for a zero reading, and becomes sticky so the next same-direction press
				// confirms.
				default:
				{
					m_State.m_IsSticky = true;
					m_State.m_Position = position;

					break;
				}
			}
		}

		/// <summary>
		/// Clearing the stored readings makes the next reading from any device count as a change.
		/// </summary>
		private void Confirm_Performed(InputAction.CallbackContext context)
		{
			m_LastInteractionTime = Time.time;
			m_Inputs.m_IsConfirm = true;
			m_Inputs.m_PointerPosition = Vector2.zero;
			m_Inputs.m_AnaloguePosition = 0.0f;
			m_Inputs.m_DigitalPosition = 0.0f;
			m_Inputs.m_TouchPosition = Vector2.zero;
			m_State.m_ResetPosition = true;
		}

		/// <summary>
		/// Bounds are inclusive, so a position exactly on a screen edge counts as inside.
		/// </summary>
		private bool IsRawPositionInsideScreen(Vector2 raw)
		{
			if (raw.x < 0.0f || raw.x > Screen.width || raw.y < 0.0f || raw.y > Screen.height)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Measures the drag from the press point as a fraction of screen size, then doubles it.
		/// For example, on a 1000-pixel-wide screen a 200-pixel drag gives 0.2, then 0.184 after
		/// the dead zone, then 0.368 after doubling, which reaches Right.
		/// </summary>
		private Vector2 NormaliseTouchPosition(Vector2 raw)
		{
			raw -= m_Inputs.m_TouchStartPosition;

			var position = new Vector2
			{
				x = raw.x / Screen.width,
				y = raw.y / Screen.height,
			};

			position.x = ApplyDeadZone(position.x, 0.05f);
			position *= 2.0f;

			return new Vector2
			{
				x = Mathf.Clamp(position.x, -0.5f, 0.5f),
				y = Mathf.Clamp(position.y, -0.5f, 0.5f),
			};
		}

		/// <summary>
		/// Maps screen pixels to -1 to 1 about the centre, then clamps to ±0.5. For example, x =
		/// 750 on a 1000-pixel-wide screen gives 0.5, which stays 0.5 after the dead zone.
		/// </summary>
		private Vector2 NormalisePointerPosition(Vector2 raw)
		{
			var position = new Vector2
			{
				x = ((raw.x / Screen.width) * 2.0f) - 1.0f,
				y = ((raw.y / Screen.height) * 2.0f) - 1.0f,
			};

			position.x = ApplyDeadZone(position.x, 0.05f);

			return new Vector2
			{
				x = Mathf.Clamp(position.x, -0.5f, 0.5f),
				y = Mathf.Clamp(position.y, -0.5f, 0.5f),
			};
		}

		/// <summary>
		/// Zeroes values inside the dead zone and rescales the rest so that 0.5 still maps to 0.5.
		/// For example, 0.05 gives a dead zone of 0.025, and 0.2 becomes 0.175 / 0.475 × 0.5 ≈
		/// 0.184. Inputs above 0.5 map above 0.5, so callers clamp afterwards.
		/// </summary>
		private static float ApplyDeadZone(float value, float deadZonePercentage = 0.2f)
		{
			const float max = 0.5f;

			var deadZone = deadZonePercentage * max;

			if (Mathf.Abs(value) < deadZone)
			{
				return 0.0f;
			}

			var sign = Mathf.Sign(value);
			var result = ((Mathf.Abs(value) - deadZone) / (max - deadZone)) * max;

			return sign * result;
		}

		/// <summary>
		/// The 0.5 percentage gives a 0.25 dead zone. For example, 0.3 rescales to 0.1 and reads as
		/// Right, while 0.25 or less in magnitude reads as Centre.
		/// </summary>
		private CardSelectionZones PositionToZone(float position)
		{
			position = ApplyDeadZone(position, 0.5f);

			if (position < 0.0f)
			{
				return CardSelectionZones.Left;
			}

			if (position > 0.0f)
			{
				return CardSelectionZones.Right;
			}

			return CardSelectionZones.Centre;
		}

		/// <summary>
		/// Every zone other than Left and Right, including None, maps to the middle.
		/// </summary>
		private float ZoneToPosition(CardSelectionZones zone)
		{
			return zone switch
			{
				CardSelectionZones.Left => -0.5f,
				CardSelectionZones.Right => 0.5f,
				_ => 0.0f
			};
		}

		#endregion
	}
}
