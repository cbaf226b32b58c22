/*
 * Turns view-model events into spawned visual effects: each effect type is looked up in the
 * inspector-configured m_VFXInfo list, and its prefab is instantiated under a parent. One-shot
 * effects are spawned and not tracked, while started effects are kept per type in m_ActiveEffects
 * until a stop event destroys them. A hide event clears every child under the inter-reign view
 * model's VFX parent, which is also where four of the one-shot types are spawned. Subscriptions
 * made in Start are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class EffectOverlayView : MonoBehaviour
    {
        // Structure to hold VFX information
        [Serializable]
        public struct VFXInfo
        {
            public EffectOverlayViewModel.DeedEffectVFX VFXType; // Type of effect
            public GameObject VFXPrefab;
            public Transform VFXParent; // Parent object for the VFX instantiation
        }

        [SerializeField]
        public List<VFXInfo> m_VFXInfo;

        private EffectOverlayViewModel m_ViewModel;
        /// <summary>
        /// Holds at most one live instance per effect type for effects started and not yet stopped;
        /// it is created in Start, so the handlers rely on Start having run.
        /// </summary>
        private Dictionary<EffectOverlayViewModel.DeedEffectVFX, GameObject> m_ActiveEffects;

        private void Start()
        {
            m_ViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
            if(m_ViewModel != null)
            {
                m_ViewModel.OnOneShotDeedEffectVFX += TriggerDeedEffectVFX;
                m_ViewModel.OnStartDeedEffectVFX += StartDeedEffectVFX;
                m_ViewModel.OnStopDeedEffectVFX += StopDeedEffectVFX;
                m_ViewModel.OnHide += RemoveInterReignsVFX;
            }

            m_ActiveEffects = new Dictionary<EffectOverlayViewModel.DeedEffectVFX, GameObject>();
        }

        private void OnDestroy()
        {
            if (m_ViewModel != null)
            {
                m_ViewModel.OnOneShotDeedEffectVFX -= TriggerDeedEffectVFX;
                m_ViewModel.OnStartDeedEffectVFX -= StartDeedEffectVFX;
                m_ViewModel.OnStopDeedEffectVFX -= StopDeedEffectVFX;
                m_ViewModel.OnHide -= RemoveInterReignsVFX;
            }
        }

        /// <summary>
        /// One-shot instances are not recorded in m_ActiveEffects, so nothing here destroys them
        /// one by one; those spawned under the inter-reign parent are cleared by
        /// RemoveInterReignsVFX.
        /// </summary>
        private void TriggerDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX effect)
        {
            VFXInfo info = GetVFXInfo(effect);
            GameObject vfxPrefab = info.VFXPrefab;
            if (!vfxPrefab)
                return;

            Transform parent = info.VFXParent;
            // These four types ignore the configured parent and spawn under the inter-reign view
            // model's VFX parent instead, so a hide event clears them.
            if(info.VFXType == EffectOverlayViewModel.DeedEffectVFX.ThreeStarsEarned ||
               info.VFXType == EffectOverlayViewModel.DeedEffectVFX.RunLengthShort ||
               info.VFXType == EffectOverlayViewModel.DeedEffectVFX.RunLengthMedium ||
               info.VFXType == EffectOverlayViewModel.DeedEffectVFX.RunLengthLong)
            {
                InterReignViewModel interReignVM = Scaffold.Services.Get<InterReignViewModel>();
                parent = interReignVM.VFXParent;
            }
            Instantiate(vfxPrefab, parent);
        }

        private void StartDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX effect)
        {
            VFXInfo info = GetVFXInfo(effect);
            if(!info.VFXPrefab)
                return;
            // A second start for a type that is already running is ignored instead of spawning a
            // duplicate.
            if(m_ActiveEffects.ContainsKey(effect))
                return;

            GameObject vfx = Instantiate(info.VFXPrefab, info.VFXParent);
            m_ActiveEffects.Add(effect , vfx);
        }

        private void StopDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX effect)
        {
            if(!m_ActiveEffects.ContainsKey(effect))
                return;

            GameObject vfx = m_ActiveEffects[effect];
            // The entry is removed and the object destroyed only while the stored object still
            // exists.
            if (vfx)
            {
                m_ActiveEffects.Remove(effect);
                Destroy(vfx);
            }
        }

        private void RemoveInterReignsVFX()
        {
            InterReignViewModel interReignVM = Scaffold.Services.Get<InterReignViewModel>();
            if (interReignVM == null)
                return;
            if (interReignVM.VFXParent == null)
                return;

            int i = 0;
            // Children are copied into an array first so that destroying them does not change the
            // transform's child list while it is being enumerated.
            GameObject[] children = new GameObject[interReignVM.VFXParent.childCount];
            
            foreach (Transform t in interReignVM.VFXParent)
            {
                children[i] = t.gameObject;
                i++;
            }

            foreach (GameObject c in children)
            {
                DestroyImmediate(c.gameObject);
            }
        }

        /// <summary>
        /// List.Find returns a default VFXInfo when no entry matches, and its null VFXPrefab makes
        /// both spawn handlers return early.
        /// </summary>
        private VFXInfo GetVFXInfo(EffectOverlayViewModel.DeedEffectVFX effect)
        {
            return m_VFXInfo.Find(x => x.VFXType == effect);
        }
    }
}
