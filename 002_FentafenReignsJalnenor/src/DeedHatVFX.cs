/*
 * Spawns one hat image under this object. It lowers the hat by the gap between the screen top and
 * the safe-area top, shrinks its height by the same gap, and sets its width to the safe area's
 * right edge.
 */
using System.Collections;
using System.Collections.Generic;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;

public class DeedHatVFX : MonoBehaviour
{
    [SerializeField]
    private GameObject _hat;

    private void Start()
    {
        StartCoroutine(DeedHatVFXCoroutine());
    }

    private IEnumerator DeedHatVFXCoroutine()
    {
        GameObject hat = Instantiate(_hat, transform);

        //offset the height
        float screenHeight = Screen.height;
        // For example, a screen height of 2400 with safeArea.yMax 2300 gives a gap of 100.
        float safeAreaBottomOffset = screenHeight - Screen.safeArea.yMax;

        float hatOffset = Services.Get<DeedEffectManager>().DeedEffectParameters.DeedHatParameters.hatYPos;

        hat.transform.localPosition = new Vector3(0, hatOffset - safeAreaBottomOffset, 0.0f);

        //offset the width!
        RectTransform hatRect = hat.GetComponent<RectTransform>();

        hatRect.sizeDelta = new Vector2(Screen.safeArea.xMax, hatRect.sizeDelta.y - safeAreaBottomOffset);

        yield return null;
    }
}
