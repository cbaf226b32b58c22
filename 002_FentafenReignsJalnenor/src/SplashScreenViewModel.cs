/*
 * Holds the splash screen's visibility flag and announces completion. Show and Hide toggle
 * IsActive, Complete only raises Completed for listeners, and the object is registered as a
 * service while it exists.
 */
using System;

using MonsterLove.Data;

using UnityEngine;

using Scaffold;


namespace Fentafen.Reigns.Jalnenor
{
    public class SplashScreenViewModel : MonoBehaviour
    {
        public event Action Completed;

        public readonly PropertyStore<bool> IsActive = new PropertyStore<bool>(@default: false);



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
        
        public void Complete()
        {
            Completed?.Invoke();
        }
    }
}
