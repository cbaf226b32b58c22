/*
 * Shows a dialog with a title and a list of choices, and runs the handler of whichever choice is
 * picked. Open copies each action's title into Items and its handler into a private list at the
 * same index, so a picked index maps to both. PerformAction and Cancel raise their event and then
 * always close, which resets the title, items and handlers.
 */
using MonsterLove.Data;
using Scaffold;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class ConfirmationDialogViewModel : MonoBehaviour
	{
		//--------------------------------------------------------------------------
		#region Constants and Definitions

		public struct Action
		{
			public string Title;
			public System.Action Handler;

			public Action(string title, System.Action handler)
			{
				Title = title;
				Handler = handler;
			}
		}

		public delegate void ConfirmedDelegate(int index);

		public event ConfirmedDelegate Confirmed;
		public event System.Action Cancelled;

		#endregion

		//--------------------------------------------------------------------------
		#region Public Properties
		
		public readonly PropertyStore<bool> IsActive = new PropertyStore<bool>(false);
		public readonly PropertyStore<string> Title = new PropertyStore<string>(null);
		public readonly PropertyStore<string[]> Items = new PropertyStore<string[]>(null);

		public bool IsOpen => IsActive.Value;

		#endregion

		//-------------------------------------------------------------------------
		#region Private Properties

		private readonly List<System.Action> m_Actions = new List<System.Action>();

		#endregion
		
		//-------------------------------------------------------------------------
		// Methods
		
		//-------------------------------------------------------------------------
		#region MonoBehaviour

		private void Awake()
		{
			Services.Register(this);
		}

		private void OnDestroy()
		{
			Services.Unregister(this);
		}

		#endregion

		//-------------------------------------------------------------------------
		#region Public Methods

		public void Open(string title, params Action[] actions)
		{
			// Reopening while open closes first, so the old handlers are dropped before the new
			// ones are stored.
			if (IsOpen)
				Close();

			Title.Value = title;
			// A null actions array leaves Items null and the handler list empty.
			Items.Value = actions?.Select(a => a.Title).ToArray();
			m_Actions.Clear();
			if (actions != null)
				m_Actions.AddRange(actions.Select(a => a.Handler));
			IsActive.Value = true;
		}

		public void Close()
		{
			IsActive.Value = false;
			Title.Value = null;
			Items.Value = null;
			m_Actions.Clear();
		}

		public void PerformAction(int index)
		{
			// An out-of-range index skips Confirmed and any handler but still closes the dialog.
			if(index >= 0 && index < m_Actions.Count)
			{
				// Confirmed fires before the handler runs. For example, index 1 raises
				// Confirmed(1) and then calls the second action's handler.
				Confirmed?.Invoke(index);
				m_Actions[index]?.Invoke();
			}
			Close();
		}
		
		public void Cancel()
		{
			Cancelled?.Invoke();
			Close();
		}

		#endregion
	}
}
