// Stand-in for the engine's render pipeline camera data (UnityEngine.Rendering.Universal), written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType
    {
        Base,
        Overlay,
    }

    /// <summary>A camera's pipeline settings: its render type and the overlay cameras stacked on it; renders nothing.</summary>
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        [SerializeField] private CameraRenderType m_CameraType = CameraRenderType.Base;
        [SerializeField] private List<Camera> m_Cameras = new List<Camera>();

        public CameraRenderType renderType
        {
            get => m_CameraType;
            set => m_CameraType = value;
        }

        public List<Camera> cameraStack => m_Cameras;
    }

    public static class CameraExtensions
    {
        /// <summary>The pipeline data on the camera's GameObject, added on first use.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}
