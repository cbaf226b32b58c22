/*
 * Moves its object straight down at 500 units per second, independent of frame rate.
 */
#nullable enable
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class RootWave : MonoBehaviour
    {
        private void Update()
        {
            transform.position += Vector3.down * (Time.deltaTime * 500);
        }
    }
}
