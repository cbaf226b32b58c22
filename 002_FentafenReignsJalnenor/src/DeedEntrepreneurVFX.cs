/*
 * Sprays coins from one side of the screen, chosen by the latest Yes or No choice of the current
 * reign, and destroys itself after CoinVFXTimeout. Start finds that choice.
 * DeedEntrepreneurVFXCoroutine plays the clink once and spawns CoinsMax coins. Each CoinCoroutine
 * moves its coin every frame under simple gravity until it drops below CoinYCutOff, then destroys
 * it. All ranges and timings come from the designer-vars VFX parameters.
 */
using System.Collections;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;

public class DeedEntrepreneurVFX : MonoBehaviour
{
    [SerializeField]
    CoinVFX m_Coin;
    private ServiceRef<DesignerVarsComponent> m_DesignerVars;

    [SerializeField]
    private SoundEffect m_CoinClink;
    [SerializeField]
    bool m_GoldOnly = false;

    VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;

    private void Start()
    {
        var gameModel = Services.Get<IGameModel>();

        // The search walks ChoicesMade backwards from index NodePath.Count - 1 and skips other
        // choice types to reach the latest Yes or No. NodePath must be non-empty, and ChoicesMade
        // must be at least as long.
        var numDecisions = gameModel.CurrentReign.NodePath.Count;
        int currDecision = numDecisions - 1;

        ChoiceType decisionType = gameModel.CurrentReign.ChoicesMade[currDecision];
        currDecision--;

        while (decisionType != ChoiceType.Yes && decisionType != ChoiceType.No && currDecision >= 0)
        {
            decisionType = gameModel.CurrentReign.ChoicesMade[currDecision];
            currDecision--;
        }

        // If no Yes or No is found, no coins are spawned.
        if (decisionType != ChoiceType.Yes && decisionType != ChoiceType.No)
            return; //panic! watch out!

        StartCoroutine(DeedEntrepreneurVFXCoroutine(decisionType));
    }

    private IEnumerator DeedEntrepreneurVFXCoroutine(ChoiceType choice)
    {
        m_CoinClink?.Play();

        // A No choice spawns coins in the left spawn range and gives them negative x speed, while
        // a Yes uses the right range.
        bool leftSide = (choice == ChoiceType.No);

        for (int c = 0; c < m_GameFeel.CoinsMax; ++c)
        {
            CoinVFX coin = Instantiate(m_Coin, transform);
            coin.OnlyGold = m_GoldOnly;

            float xPos = (leftSide) ? Random.Range(m_GameFeel.CoinLeftSpawnXMin, m_GameFeel.CoinLeftSpawnXMax) : Random.Range(m_GameFeel.CoinRightSpawnXMin, m_GameFeel.CoinRightSpawnXMax);

            coin.transform.localPosition = new Vector3(xPos, m_GameFeel.CoinSpawnYPos, 0.0f);

            StartCoroutine(CoinCoroutine(coin, leftSide));
        }


        yield return new WaitForSeconds(m_GameFeel.CoinVFXTimeout);

        Destroy(gameObject);
    }

    private IEnumerator CoinCoroutine(CoinVFX coin, bool leftSide)
    {
        yield return new WaitForSeconds(Random.Range(0.0f, m_GameFeel.CoinSpawnMaxInterval));

        var tween = coin.transform.DOScaleX(-1.0f, Random.Range(m_GameFeel.CoinSpinMinTime, m_GameFeel.CoinSpinMaxTime)).SetLoops(-1, DG.Tweening.LoopType.Restart);

        float yPos = coin.transform.localPosition.y;

        //pick our x spd, it might be negative for left-side spray
        float xSpeed = Random.Range(m_GameFeel.CoinXMin, m_GameFeel.CoinXMax);
        if (leftSide)
            xSpeed *= -1.0f;

        //add our ySpeed with gravity and slow down curve
        float ySpeed = Random.Range(m_GameFeel.CoinYMin, m_GameFeel.CoinYMax);

        while (yPos > m_GameFeel.CoinYCutOff)
        {
            Vector3 pos = coin.transform.localPosition;

            pos.x += xSpeed;

            // Both speeds are in units per frame. For example, ySpeed 5 with mult 60 at 60 fps
            // becomes 6, so the coin drops further each frame.
            ySpeed = ySpeed + (Time.deltaTime * m_GameFeel.CoinSpeedMult); //gravity
            pos.y -= ySpeed;

            coin.transform.localPosition = pos;
            yPos = pos.y;

            yield return null;
        }

        // The looping flip tween targets this transform, so it is killed before the coin is
        // destroyed.
        tween.Kill();
        Destroy(coin.gameObject);
    }
}
