using System;

using MonsterLove.Data;

using UnityEngine;

using Scaffold;


namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// View model of the ending sequence. SetEnding records the ending that was reached and raises
    /// EndingTriggered; the view plays CurrentEnding and calls CompleteTriggered when it is done,
    /// which raises OnComplete.
    /// </summary>
    public class EndingViewModel : MonoBehaviour
    {
        public event Action<EndingType> EndingTriggered;
        public event Action OnComplete;

        public readonly PropertyStore<bool> active = new PropertyStore<bool>(@default: false);

        private ServiceRef<IGameModel> m_GameModel;

        /// <summary>
        /// Kept in the current game, so the ending is saved with it and a game loaded in the
        /// ending state plays the same ending. Setting it directly (cheats, console) changes what
        /// is played without raising EndingTriggered.
        /// </summary>
        public EndingType CurrentEnding
        {
            get { return m_GameModel.Ref.CurrentGame.CurrentEnding; }
            set { m_GameModel.Ref.CurrentGame.CurrentEnding = value; }
        }



        void Awake()
        {
            Services.Register(this);
        }
        void OnDestroy()
        {
            Services.Unregister(this);
        }



        public void Show()
        {
            active.Value = true;
        }

        public void Hide()
        {
            active.Value = false;
        }

        public void SetEnding(EndingType ending)
        {
            CurrentEnding = ending;
            EndingTriggered?.Invoke(ending);
        }

        public void CompleteTriggered()
        {
            OnComplete?.Invoke();
        }
    }
}
