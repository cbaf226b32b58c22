/*
 * Backs the song map screen. It registers itself as a service, exposes its visibility, the current
 * game's song puzzle progress array and the puzzle data from the game model, and looks up
 * localised puzzle text through the localisation manager. StartSongPuzzle and StartOrientation
 * only raise request events and change no state here.
 */
using MonsterLove.Data;

using System;

using UnityEngine;

using Scaffold;


namespace Fentafen.Reigns.Jalnenor
{
    public class SongMapViewModel : MonoBehaviour
    {
        public event Action SongPuzzleRequested;
        public event Action OrientationRequested;
        
        public readonly PropertyStore<bool> IsActive = new PropertyStore<bool>(@default: false);
        
        [SerializeField] public SongPuzzleType selectedPuzzleType;

        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<LocalisationManager> m_LocalisationManager;



        void Awake()
        {
            Services.Register(this);
        }
        void OnDestroy()
        {
            Services.Unregister(this);
        }
        


        #region Properties

        public int[] SongPuzzleState
        {
            get { return m_GameModel.Ref.CurrentGame.SongPuzzleState; }
        }

        public SongPuzzleData SongPuzzleData
        {
            get { return m_GameModel.Ref.SongPuzzleData; }
        }

        #endregion // Properties
        


        #region Helper Functions

        /// <summary>
        /// Forwards i unchanged to the localisation manager and returns its result.
        /// </summary>
        public SongPuzzleLoc GetSongPuzzleLoc(int i)
        {
            return m_LocalisationManager.Ref.GetSongPuzzleLoc(i);
        }
        
        #endregion // Helper Functions
        


        #region Public Functions

        public void Show()
        {
            IsActive.Value = true;
        }

        public void Hide()
        {
            IsActive.Value = false;
        }

        public void StartSongPuzzle()
        {
            SongPuzzleRequested?.Invoke();
        }

        public void StartOrientation()
        {
            OrientationRequested?.Invoke();
        }

        #endregion // Public Functions
    }
}
