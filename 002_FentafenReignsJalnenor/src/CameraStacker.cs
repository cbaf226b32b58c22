/*
 * Rebuilds the main camera's Universal Render Pipeline camera stack once, at Start, from the
 * overlay cameras found in the listed scenes.
 */
using Scaffold.Scenes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

namespace Fentafen.Reigns.Jalnenor
{
	// This class will collect all the Cameras in the specified scenes, and
	// stack them into the CameraStack of the Main Camera.
    public class CameraStacker : MonoBehaviour
    {
        [SerializeField]
        SceneReference[] m_Scenes = new SceneReference[0];

        /// <summary>
        /// This list is rewritten on every Sync, so anything set here in the inspector is replaced
        /// by the cameras found.
        /// </summary>
        [SerializeField]
        List<Camera> m_Cameras = new List<Camera>();

		//------------------------------------------------------------------------
		protected void Start()
        {
            Sync();
        }

        //-------------------------------------------------------------------------
        void Sync()
        {
            m_Cameras.Clear();
            
            var stack = Camera.main.GetUniversalAdditionalCameraData();
            // Clearing the stack first means only the cameras found in this pass end up stacked.
            stack.cameraStack.Clear();

            foreach (var sceneRef in m_Scenes)
            {
                Scene scene = sceneRef.Scene;

                // Scenes not loaded when Start runs are skipped, and since Sync runs only from
                // Start, their cameras are never added.
                if (scene.isLoaded == false)
                {
                    continue;
                }

                foreach (GameObject gameObject in scene.GetRootGameObjects())
                {
                    // Passing true includes cameras on inactive objects.
                    foreach (var camera in gameObject.GetComponentsInChildren<Camera>(true))
                    {
                        // URP camera stacks take overlay cameras, so base cameras are left out.
                        if (camera.GetUniversalAdditionalCameraData().renderType != CameraRenderType.Overlay)
                        {
                            continue;
                        }

                        m_Cameras.Add(camera);
                    }
                }
            }

            stack.cameraStack.AddRange(m_Cameras);
        }
    }
}
