/*
 * Scatters numSplats images at random local positions around this object, each animated by its own
 * coroutine, and destroys the whole effect after a fixed 20 seconds. DeedCosyVFXCoroutine spawns
 * every splat at zero scale. Nothing shows until SplatCoroutine, after a short random delay, gives
 * the splat its sprite and colour and runs its DOTween sequence, which destroys the splat at the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using Scaffold.Audio;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;

public class DeedCosyVFX : MonoBehaviour
{
    [SerializeField]
    private GameObject _splat;

    [SerializeField]
    List<Sprite> splats;

    [SerializeField]
    int numSplats = 4;

    private void Start()
    {
        StartCoroutine(DeedCosyVFXCoroutine());
    }

    private IEnumerator DeedCosyVFXCoroutine()
    {
        for (int s = 0; s < numSplats; ++s)
        {
            // The loop index s also picks the sprite in SplatCoroutine, so splats must hold at
            // least numSplats entries.
            GameObject splat = Instantiate(_splat, transform);

            float xPos = Random.Range(-400.0f, 400.0f);
            float yPos = Random.Range(-300.0f, 300.0f);

            // Zero scale hides the splat during its 0–0.3 s start delay, and the first sequence
            // step grows it from here.
            splat.transform.localScale = Vector3.zero;
            splat.transform.localPosition = new Vector3(xPos, yPos, 0.0f);

            StartCoroutine(SplatCoroutine(splat, s));
        }

        yield return new WaitForSeconds(20.0f);

        Destroy(gameObject);
    }

    private IEnumerator SplatCoroutine(GameObject splat, int spriteIndex)
    {
        yield return new WaitForSeconds(Random.Range(0.0f, 0.3f));

        Image splatImage = splat.GetComponent<Image>();
        splatImage.sprite = splats[spriteIndex];
        splatImage.color = new Color(Random.Range(0.2f, 0.8f), Random.Range(0.2f, 0.8f), 0.0f, Random.Range(0.5f, 0.75f));

        float rotTime = Random.Range(8.0f, 18.0f);
        float fallDist = Random.Range(100.0f, 250.0f);
        float rot = Random.Range(45.0f, 180.0f);

        if (Random.Range(0.0f, 1.0f) > 0.5f)
        {
            rot *= -1.0f;
        }


        Color fadedColor = splatImage.color;
        fadedColor.a = 0.0f;

        // The rotation runs outside the sequence and starts with the grow step, so with the same
        // rotTime it ends shortly before the fall does.
        splat.transform.DOLocalRotate(new Vector3(0, 0, rot), rotTime).SetEase(Ease.InSine);
        Sequence splatSequence = DOTween.Sequence();
        splatSequence.Append(splat.transform.DOScale(Random.Range(2.0f, 4.0f), Random.Range(0.25f, 0.5f)).SetEase(Ease.InOutSine));
        splatSequence.Append(splat.transform.DOLocalMoveY(splat.transform.localPosition.y - fallDist, rotTime).SetEase(Ease.InSine));
        splatSequence.Append(splatImage.DOColor(fadedColor, Random.Range(1.0f, 2.0f)));
        splatSequence.OnComplete(() =>
            {
                Destroy(splat);
            });
    }
}
