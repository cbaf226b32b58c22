/*
 * Draws blood streaks for the latest Yes or No choice of the current reign. Start finds that
 * choice. BloodStreakCoroutine plays the sound once and launches several staggered streaks, and
 * each streak lays a line of splatter images between a pair of marker transforms. Every splatter
 * runs SplatterCoroutine, which fades it in, slides it, then dribbles, stretches and fades it
 * before destroying it. Each streak destroys this whole object five seconds after placing its last
 * splatter, which also stops any coroutines still running on this component.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;
using UnityEngine.UI;

public class DeedViolenceVFX : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Splatter;

    [SerializeField]
    private Transform m_SplatterParent;

    [SerializeField]
    private Transform m_LeftStart;
    [SerializeField]
    private Transform m_LeftEnd;
    [SerializeField]
    private Transform m_RightStart;
    [SerializeField]
    private Transform m_RightEnd;

    [SerializeField]
    private List<Sprite> m_SplatSprites;

    [SerializeField]
    private SoundEffect m_SplatterSFX;

    private ServiceRef<DesignerVarsComponent> m_DesignerVars;
    VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;

    private void Start()
    {
        var gameModel = Services.Get<IGameModel>();

        var numDecisions = gameModel.CurrentReign.NodePath.Count;
        int currDecision = numDecisions - 1;

        ChoiceType decisionType = gameModel.CurrentReign.ChoicesMade[currDecision];
        currDecision--;

        // The search walks backwards past choices that are neither Yes nor No. NodePath must be
        // non-empty, and ChoicesMade must be at least as long.
        while (decisionType != ChoiceType.Yes && decisionType != ChoiceType.No && currDecision >= 0)
        {
            decisionType = gameModel.CurrentReign.ChoicesMade[currDecision];
            currDecision--;
        }

        // If no Yes or No is found, nothing is drawn.
        if (decisionType != ChoiceType.Yes && decisionType != ChoiceType.No)
            return; //panic! watch out!

        StartCoroutine(BloodStreakCoroutine(decisionType));
    }


    private IEnumerator BloodStreakCoroutine(ChoiceType choice)
    {
        // Unity's integer Random.Range excludes the maximum, so this yields from 2 up to
        // MaxBloodStreaks - 1 streaks.
        int numStreaks = Random.Range(2, m_GameFeel.MaxBloodStreaks);

        m_SplatterSFX?.Play();

        for (int s = 0; s < numStreaks; ++s)
        {
            StartCoroutine(DeedViolenceVFXCoroutine(choice));

            yield return new WaitForSeconds(Random.Range(m_GameFeel.BloodStreakMinInterval, m_GameFeel.BloodStreakMaxInterval));
        }
    }

    private IEnumerator DeedViolenceVFXCoroutine(ChoiceType choice)
    {
        // A No choice sets leftSide and uses the right-hand markers, while a Yes uses the
        // left-hand markers.
        bool leftSide = (choice == ChoiceType.No);

        Transform startMarker = (leftSide == true) ? m_RightStart : m_LeftStart;
        Transform endMarker = (leftSide == true) ? m_RightEnd : m_LeftEnd;

        float deltaX = endMarker.localPosition.x - startMarker.localPosition.x;
        float deltaY = endMarker.localPosition.y - startMarker.localPosition.y;

        float xMult = (leftSide == true) ? 1.0f : 1.0f;

        // Each endpoint is pushed along the marker-to-marker delta by a random fraction, e.g.
        // deltaX 400 and deviation 0.1 shifts it 40 units.
        float startX = startMarker.localPosition.x + (deltaX * Random.Range(m_GameFeel.BloodMarkerDeviationMin, m_GameFeel.BloodMarkerDeviationMax)); 
        float endX = endMarker.localPosition.x + (deltaX * Random.Range(m_GameFeel.BloodMarkerDeviationMin, m_GameFeel.BloodMarkerDeviationMax)); 
        float startY = startMarker.localPosition.y + (deltaY * Random.Range(m_GameFeel.BloodMarkerDeviationMin, m_GameFeel.BloodMarkerDeviationMax));
        float endY = endMarker.localPosition.y + (deltaY * Random.Range(m_GameFeel.BloodMarkerDeviationMin, m_GameFeel.BloodMarkerDeviationMax));

        // The start and end points, each jittered along the marker delta, define the straight path
        // the splatters follow.
        Vector3 splatterPath = new Vector3(endX, endY, 0.0f) - new Vector3(startX, startY, 0.0f);

        Vector3 startPos = new Vector3(startX, startY, 0.0f);

        //spawn N more splatters along the path of those first marks
        int numSplatters = Random.Range(m_GameFeel.MinBloodSplatters, m_GameFeel.MaxBloodSplatters);
        int numSplatSprites = m_SplatSprites.Count;
        // Starting at 1 places splatters at fractions s/numSplatters of the path and never on
        // either end. With 4, three splatters land at 0.25, 0.5 and 0.75.
        for (int s = 1; s < numSplatters; ++s)
        {
            GameObject splatter = Instantiate(m_Splatter, m_SplatterParent);

            Image splatterImage = splatter.GetComponent<Image>();
            // The integer Random.Range excludes the count, so every index is valid, but
            // m_SplatSprites must not be empty.
            splatterImage.sprite = m_SplatSprites[Random.Range(0, numSplatSprites)];

            float angle = Random.Range(m_GameFeel.BloodRotMin, m_GameFeel.BloodRotMax);

            // Splatters for a Yes choice get an extra -90 degrees of rotation.
            if (leftSide == false)
            {
                angle = angle - 90.0f;
            }

            splatter.transform.localRotation = Quaternion.Euler(0, 0, angle);

            float splatterScale = Random.Range(m_GameFeel.BloodScaleMin, m_GameFeel.BloodScaleMax);
            splatter.transform.localScale = new Vector3(splatterScale, splatterScale, 1.0f);

            Vector3 newPos = splatterPath * ((float)s / (float) numSplatters);

            Vector3 scatterPos = startPos + (newPos * xMult);
            // Each splatter is moved by a random point within a disc, so the line looks scattered
            // rather than straight.
            Vector2 circle = Random.insideUnitCircle * Random.Range(m_GameFeel.BloodPathDeviationMin, m_GameFeel.BloodMarkerDeviationMax);

            scatterPos.x += circle.x;
            scatterPos.y += circle.y;

            splatter.transform.localPosition = new Vector3(scatterPos.x, scatterPos.y, 0.0f);

            StartCoroutine(SplatterCoroutine(splatter, splatterImage, leftSide));

            yield return new WaitForSeconds(Random.Range(m_GameFeel.BloodMinInterval, m_GameFeel.BloodMaxInterval));
        }

        yield return new WaitForSeconds(5.0f);

        Destroy(gameObject);
    }

    private IEnumerator SplatterCoroutine(GameObject splatter, Image splatterImage, bool leftSide)
    {
        // The current colour is copied with zero alpha and passed to SetColour, so the fade to 1
        // below starts from invisible.
        Color transparentColor = splatterImage.color;
        transparentColor.a = 0.0f;
        splatterImage.SetColour(transparentColor);

        splatterImage.DOFade(1.0f, m_GameFeel.BloodFadeTime);

        // Left-side splatters slide toward negative x and the others toward positive x, while y
        // always has the random distance added.
        float xMult = (leftSide == true) ? -1.0f : 1.0f;

        float moveTime = Random.Range(m_GameFeel.BloodMoveMinTime, m_GameFeel.BloodMoveMaxTime);
        Vector3 newPos = splatter.transform.localPosition;
        newPos.x += Random.Range(m_GameFeel.BloodMoveMinDist, m_GameFeel.BloodMoveMaxDist) * xMult;
        newPos.y += Random.Range(m_GameFeel.BloodMoveMinDist, m_GameFeel.BloodMoveMaxDist);
        splatter.transform.DOLocalMove(newPos, moveTime).SetEase(m_GameFeel.BloodMoveEase);

        float dribbleDelay = Random.Range(m_GameFeel.BloodDribbleMinDelay, m_GameFeel.BloodDribbleMaxDelay);

        // This waits out the slide plus a random pause before the dribble starts.
        yield return new WaitForSeconds(moveTime + dribbleDelay);

        float dribbleTime = Random.Range(m_GameFeel.BloodDribbleMinTime, m_GameFeel.BloodDribbleMaxTime);
        float oldY = splatter.transform.localPosition.y;
        splatter.transform.DOLocalMoveY(oldY + Random.Range(m_GameFeel.BloodDribbleMinDist, m_GameFeel.BloodDribbleMaxDist), dribbleTime).SetEase(m_GameFeel.BloodDribbleEase);

        // Left-side splatters stretch along x and the others along y, by BloodDribbleScale over
        // the dribble time.
        if (leftSide)
        {
            float oldScaleX = splatter.transform.localScale.x;
            splatter.transform.DOScaleX(oldScaleX * m_GameFeel.BloodDribbleScale, dribbleTime);
        }
        else
        {
            float oldScaleY = splatter.transform.localScale.y;
            splatter.transform.DOScaleY(oldScaleY * m_GameFeel.BloodDribbleScale, dribbleTime);
        }

        // When dribbleTime is at most 5, fadeTime falls between dribbleTime and 5 seconds. The
        // splatter therefore finishes fading out and may stay transparent for a while before it is
        // destroyed.
        float fadeTime = Random.Range(dribbleTime, 5.0f);

        splatterImage.DOFade(0.0f, dribbleTime);

        yield return new WaitForSeconds(fadeTime);

        Destroy(splatter);
    }


}
