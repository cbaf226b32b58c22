/*
 * Shows a floating score label and an optional ring of stars for awarded points. Trigger is the
 * entry point. It may first spawn stars under the given parent. It then either destroys this
 * object at once when score display is off, or prefixes the score with a sign and builds a DOTween
 * sequence that fades the label in while moving it down, holds it, fades it out and finally
 * destroys the object. Each star gets its own sequence that fades, moves outward, grows and spins
 * before the star is destroyed.
 */
using System.Collections;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using UnityEngine;

public class PointsAwardedVFX : MonoBehaviour
{
    private ServiceRef<DesignerVarsComponent> m_DesignerVars;

    [SerializeField] private TMPro.TextMeshProUGUI m_TMPro;
    [SerializeField] private GameObject m_StarPrefab;

    private GameFeel GameFeel => m_DesignerVars.Ref.GameFeel;

    public void Trigger(int score, Transform parentTransform)
    {
        var scoreParameters = GameFeel.FooterDeedScore;
        
        string _scoreText = score.ToString();

        // Stars spawn before the display check, so they still play when the label is off. They are
        // parented to parentTransform, not to this object, so they outlive its destruction.
        if(GameFeel.StarVFX.displayStars)
        {
            TriggerStars(parentTransform);
        }

        if (!GameFeel.FooterHighlight.displayScore)
        {
            Destroy(gameObject);
            return;
        }
        
        // A zero score counts as a gain and shows as +0.
        if (score < 0)
        {
            _scoreText = "-" + _scoreText;
        }
        else
        {
            _scoreText = "+" + _scoreText;
        }
        
        m_TMPro.text = "";
        m_TMPro.text = _scoreText;

        var _sequence = DOTween.Sequence();

        //Start fading in
        float _delayTimerCounter = scoreParameters.scoreDelayTime;
        // The fade-in and the downward world-space move share one start time and duration. For
        // example, with delay 0.2, fade-in 0.3, hold 1 and fade-out 0.5, the label fades in from
        // 0.2 to 0.5 s, fades out from 1.5 to 2.0 s and is destroyed at 2.0 s.
        _sequence.Insert(_delayTimerCounter, m_TMPro.DOFade(1, scoreParameters.scoreFadeInTime));

        //Start y movement
        _sequence.Insert(_delayTimerCounter, transform.DOMoveY(transform.position.y - scoreParameters.scoreYTravelDistance, scoreParameters.scoreFadeInTime));

        //Start fade out
        _delayTimerCounter+= scoreParameters.scoreFadeInTime + scoreParameters.scoreHoldTime;
        _sequence.Insert(_delayTimerCounter, m_TMPro.DOFade(0, scoreParameters.scoreFadeOutTime));

        _delayTimerCounter += scoreParameters.scoreFadeOutTime;

        //Kill gameObject
        _sequence.InsertCallback(_delayTimerCounter, () =>
        {
            Destroy(gameObject);
        });
    }

    private void TriggerStars(Transform parentTransform)
    {
        var _starsData = GameFeel.StarVFX;
        // Integer Random.Range excludes the max, so the count runs from minStars to maxStars minus
        // 1, and a count of 0 spawns nothing.
        int _starsCount = Random.Range(_starsData.minStars, _starsData.maxStars);
        for (int i = 0; i < _starsCount; i++)
        {
            GameObject _newStar = Instantiate(m_StarPrefab, parentTransform);
            // The star starts at this object's world position. Its resulting local position then
            // serves as the circle centre, so the destination is in parentTransform's local space,
            // which matches DOLocalMove.
            _newStar.transform.position = transform.position;

            // Spreads the stars evenly around a circle that starts straight up, because x uses
            // sine and y uses cosine; for example, 4 stars head up, right, down and left.
            float _angle = 2 * Mathf.PI / _starsCount * i;
            Vector3 _destination = new Vector3(Mathf.Sin(_angle), Mathf.Cos(_angle), 0);
            _destination *= Random.Range(_starsData.minDist, _starsData.maxDist);
            _destination += _newStar.transform.localPosition;
            StartCoroutine(StarVFXCoroutine(_newStar, _destination));
        }
    }

    private IEnumerator StarVFXCoroutine(GameObject star, Vector3 dest)
    {
        var _starVars = GameFeel.StarVFX;
        var _image = star.GetComponent<UnityEngine.UI.Image>();
        //Set scale and alpha to min
        _image.transform.localScale = new Vector3(_starVars.minScale, _starVars.minScale, 1f);
        _image.SetColour(new Color(1f, 1f, 1f, _starVars.minAlpha));

        float _duration = Random.Range(_starVars.minDuration, _starVars.maxDuration);

        var _sequence = DOTween.Sequence();
        float delay = 0;

        // Each star spins 180 to 270 degrees, in a random direction.
        float randomRot = Random.Range(180f, 270f);
        if (Random.Range(0, 1f) > 0.5f)
            randomRot = -randomRot;

        // The fade-in takes the first 20% of the duration and the fade-out the last 20%. For a 1 s
        // star, it fades in over 0 to 0.2 s and out over 0.8 to 1.0 s, while movement, scale and
        // rotation run the full second.
        _sequence.Insert(delay, _image.DOFade(_starVars.maxAlpha, _duration * 0.2f));
        _sequence.Insert(delay, star.transform.DOLocalMove(dest, _duration, false)).SetEase(_starVars.ease);
        _sequence.Insert(delay, star.transform.DOScale(new Vector3(_starVars.maxScale, _starVars.maxScale, 1f), _duration)).SetEase(Ease.OutBack);
        _sequence.Insert(delay, star.transform.DOLocalRotate(new Vector3(0, 0, randomRot), _duration));
        _sequence.Insert(_duration - (_duration * 0.2f), _image.DOFade(0, _duration * 0.2f));

        _sequence.OnComplete(() =>
        {
            Destroy(star);
        });

        // The sequence drives the whole animation, so the coroutine ends after one frame.
        yield return null;
    }
}
