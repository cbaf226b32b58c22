/*
 * Drives the title screen's navigation and save slot list. Screens are kept on a stack whose top
 * is CurrentState. GoTo pushes a screen, with MainMenu first clearing the stack so it is always
 * the root; GoBack pops one; each raises StateChanged with the new top and the direction. Slot
 * metadata is rebuilt into SaveSlotInfo at Start, after a delete and whenever the saves manager
 * reports changed slots. New, load and delete requests go through the app and saves managers and
 * do nothing when a needed service is absent.
 */
using System.Collections.Generic;
using System.Linq;

using MonsterLove.Data;

using UnityEngine;

using Scaffold;
using Scaffold.Constants;


namespace Fentafen.Reigns.Jalnenor
{
    public class TitleViewModel : MonoBehaviour
    {
        public enum TitleState
        {
            None,
            MainMenu,
            LoadGame,
            Settings,
            Credits
        }

        public
            delegate void
            StateChangedDelegate(TitleState state, bool isForwards);

        public readonly PropertyStore<bool> IsActive =
            new PropertyStore<bool>(@default: false);

        public readonly
            PropertyStore<SavesManager.SlotInfo[]>
            SaveSlotInfo =
                new PropertyStore<SavesManager.SlotInfo[]>();

        /// <summary>
        /// An empty stack means TitleState.None; Close clears it without raising StateChanged.
        /// </summary>
        readonly Stack<TitleState> m_StatesStack = new Stack<TitleState>();

        ServiceRef<IAppManager> m_AppManager;
        ServiceRef<SavesManager> m_SavesManager;



        #region Properties

        public bool IsOpen { get { return IsActive.Value; } }

        public TitleState CurrentState
        {
            get
            {
                return !m_StatesStack.Any()
                    ? TitleState.None
                    : m_StatesStack.Peek();
            }
        }

        #endregion // Properties



        protected void Awake()
        {
            Services.Register(this);
        }

        protected void Start()
        {
            if (m_SavesManager.Ref != null)
            {
                m_SavesManager.Ref.SlotsChanged += SavesManager_SlotsChanged;
            }

            BuildMetadata();
        }

        protected void OnDestroy()
        {
            Services.Unregister(this);

            if (m_SavesManager.HasRef)
            {
                m_SavesManager.Ref.SlotsChanged -= SavesManager_SlotsChanged;
            }
        }

        #region Public Functions

        public event StateChangedDelegate StateChanged;

        public void Open()
        {
            IsActive.Value = true;

            GoTo(TitleState.MainMenu);
        }

        public void Close()
        {
            m_StatesStack.Clear();

            IsActive.Value = false;
        }

        public void GoTo(TitleState state)
        {
            if (state == TitleState.MainMenu)
            {
                m_StatesStack.Clear();
            }

            m_StatesStack.Push(state);

            // For example, MainMenu then Settings leaves two entries and reports Settings as
            // forwards; GoBack then reports MainMenu as backwards.
            StateChanged?.Invoke(CurrentState, isForwards: true);
        }

        public void GoBack()
        {
            // Popping the last entry reports None as backwards; a further call on the empty stack
            // returns without raising anything.
            if (!m_StatesStack.Any())
            {
                return;
            }

            m_StatesStack.Pop();

            StateChanged?.Invoke(CurrentState, isForwards: false);
        }

        public void CreateNewGame(int slotID)
        {
            IAppManager appManager = m_AppManager.Ref;
            if (appManager == null)
            {
                return;
            }

            SavesManager savesManager = m_SavesManager.Ref;
            if (savesManager == null)
            {
                return;
            }

            // Both services are checked before any change, so a slot is only created when it can
            // also be loaded.
            savesManager.CreateSlot(slotID);

            appManager.LoadGame(slotID);
        }

        public void LoadGame(int slotID)
        {
            IAppManager appManager = m_AppManager.Ref;
            if (appManager == null)
            {
                return;
            }

            appManager.LoadGame(slotID);
        }

        public void DeleteGame(int slotID)
        {
            SavesManager savesManager = m_SavesManager.Ref;
            if (savesManager == null)
            {
                return;
            }

            savesManager.DeleteSlot(slotID);

            // Refreshed explicitly after deleting, in addition to any SlotsChanged notification.
            BuildMetadata();
        }

        #endregion // Public Functions

        #region Private Functions

        /// <summary>
        /// Publishes null when there is no saves manager, so listeners must handle a null array;
        /// otherwise it publishes one SlotInfo for each slot ID from 0 to NumSlots - 1.
        /// </summary>
        void BuildMetadata()
        {
            SavesManager savesManager = m_SavesManager.Ref;
            if (savesManager == null)
            {
                SaveSlotInfo.Value = null;

                return;
            }

            int count = savesManager.NumSlots;
            var slotInfo = new SavesManager.SlotInfo[count];

            for (int slotID = 0; slotID < count; ++slotID)
            {
                m_SavesManager.Ref.GetSlotInfo(slotID, out slotInfo[slotID]);
            }

            SaveSlotInfo.Value = slotInfo;
        }

        void SavesManager_SlotsChanged()
        {
            BuildMetadata();
        }

        #endregion // Private Functions
    }
}
