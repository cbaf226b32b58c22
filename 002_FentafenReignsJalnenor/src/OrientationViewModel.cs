/*
 * Exposes a visibility flag and two request events for the orientation screen. Show and Hide
 * toggle the flag, while MapTriggered and NewReignTriggered only raise their events for whoever
 * subscribed. It registers itself as a service for its lifetime.
 */
using System;

using MonsterLove.Data;

using UnityEngine;

using Scaffold;


namespace Fentafen.Reigns.Jalnenor
{
    public class OrientationViewModel : MonoBehaviour
    {
        public event Action MapRequested;
        public event Action NewReignRequested;
        
        public readonly PropertyStore<bool> IsActive = new PropertyStore<bool>(@default: false);

        private ServiceRef<IGameModel> m_GameModel;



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
            IsActive.Value = true;
        }

        public void Hide()
        {
            IsActive.Value = false;
        }
        
        public void MapTriggered()
        {
            MapRequested?.Invoke();
        }

        public void NewReignTriggered()
        {
            NewReignRequested?.Invoke();
        }
    }
}
