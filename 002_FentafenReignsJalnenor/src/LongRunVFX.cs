/*
 * Launches m_ConfettiPerStream confetti pieces at once, each from the left or right spawn range
 * with even odds, and destroys the effect after ConfettiVFXTimeout. Each ConfettiCoroutine waits a
 * random start delay and starts a looping horizontal flip. It then moves and spins its piece once
 * per fixed-update step under simple gravity until the piece drops below ConfettiYCutOff, then
 * kills the flip and destroys the piece. Destroying this object also removes any pieces still
 * falling, since they are its children.
 */
using System.Collections;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using UnityEngine;

public class LongRunVFX : MonoBehaviour
{
    [SerializeField]
    ConfettiVFX m_Confetti;

    [SerializeField]
    int m_ConfettiPerStream;

    private ServiceRef<DesignerVarsComponent> m_DesignerVars;
    VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;

    private void Start()
    {
        StartCoroutine(LongRunVFXCoroutine());
    }

    private IEnumerator LongRunVFXCoroutine()
    {
        SpawnConfetti();

        yield return new WaitForSeconds(m_GameFeel.ConfettiVFXTimeout);

        Destroy(gameObject);
    }

    void SpawnConfetti()
    {
        for (int c = 0; c < m_ConfettiPerStream; ++c)
        {
            bool leftSide = (Random.Range(0.0f, 1.0f) < 0.5f);

            ConfettiVFX confetti = Instantiate(m_Confetti, transform);

            // Left-side pieces also get negative x speed in ConfettiCoroutine, so they move toward
            // negative x.
            float xPos = (leftSide) ? Random.Range(m_GameFeel.ConfettiLeftSpawnXMin, m_GameFeel.ConfettiLeftSpawnXMax) : Random.Range(m_GameFeel.ConfettiRightSpawnXMin, m_GameFeel.ConfettiRightSpawnXMax);
            confetti.transform.localPosition = new Vector3(xPos, m_GameFeel.ConfettiSpawnYPos, 0.0f);

            StartCoroutine(ConfettiCoroutine(confetti, leftSide));
        }
    }

    private IEnumerator ConfettiCoroutine(ConfettiVFX confetti, bool leftSide)
    {
        yield return new WaitForSeconds(Random.Range(0.0f, m_GameFeel.ConfettiSpawnMaxInterval));

        var xTween = confetti.transform.DOScaleX(-1.0f, Random.Range(m_GameFeel.ConfettiSpinMinTime, m_GameFeel.ConfettiSpinMaxTime)).SetLoops(-1, DG.Tweening.LoopType.Restart);

        float yPos = confetti.transform.localPosition.y;

        //pick our x spd, it might be negative for left-side spray
        float xSpeed = Random.Range(m_GameFeel.ConfettiXMin, m_GameFeel.ConfettiXMax);
        if (leftSide)
            xSpeed *= -1.0f;

        //add our ySpeed with gravity and slow down curve
        float ySpeed = Random.Range(m_GameFeel.ConfettiYMin, m_GameFeel.ConfettiYMax);

        float rotInc = Random.Range(m_GameFeel.ConfettiRotMin, m_GameFeel.ConfettiRotMax);

        // One WaitForFixedUpdate instance is reused for every step, so movement advances once per
        // fixed update rather than once per rendered frame.
        var wait = new WaitForFixedUpdate();

        yield return wait;

        while (yPos > m_GameFeel.ConfettiYCutOff)
        {
            Vector3 pos = confetti.transform.localPosition;

            pos.x += xSpeed;

            // ySpeed grows by deltaTime × ConfettiSpeedMult each step and is subtracted from y.
            // For example, ySpeed 4 with mult 50 and deltaTime 0.02 becomes 5, so each step drops
            // further.
            ySpeed = ySpeed + (Time.deltaTime * m_GameFeel.ConfettiSpeedMult); //gravity
            pos.y -= ySpeed;

            confetti.transform.localPosition = pos;
            yPos = pos.y;

            //rotate him!
            Vector3 rot = confetti.transform.rotation.eulerAngles;

            // The spin reads the world euler angles and adds rotInc degrees per second about z.
            rot.z += Time.deltaTime * rotInc;

            confetti.transform.eulerAngles = rot;

            yield return wait;
        }

        xTween.Kill();
        Destroy(confetti.gameObject);
    }
}
