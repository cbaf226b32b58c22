/*
 * Plays a self-destroying confetti burst. On Start it spawns a number of streams at set intervals,
 * each made of several ConfettiVFX copies parented under this object, then destroys itself after a
 * timeout. Each piece runs its own coroutine: it waits a random delay, flips its X scale in a
 * looping DOTween so it appears to spin, then drifts sideways and falls faster each fixed step
 * until it drops below a cut-off height. Counts, timings and ranges come from the VFX section of
 * the designer variables.
 */
using System.Collections;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using UnityEngine;

public class NewDeathVFX : MonoBehaviour
{
    [SerializeField] private ConfettiVFX m_Confetti;
    private ServiceRef<DesignerVarsComponent> m_DesignerVars;

    /// <summary>
    /// Evaluated on every access, so each read goes through the service reference again.
    /// </summary>
    private VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;
    private void Start()
    {
        StartCoroutine(NewDeathVFXCoroutine());
    }

    private IEnumerator NewDeathVFXCoroutine()
    {
        for (int i = 0; i < m_GameFeel.ConfettiStreams; i++) 
        {
            SpawnConfetti();
            yield return new WaitForSeconds(m_GameFeel.ConfettiStreamInterval);
        }
        // The timeout starts after the last stream's interval. Pieces still falling at that point
        // go with this object, because they are parented to it.
        yield return new WaitForSeconds(m_GameFeel.ConfettiVFXTimeout);
        Destroy(gameObject);
    }

    private void SpawnConfetti()
    {
        for(int i = 0; i < m_GameFeel.MaxConfettiPerStream; i++)
        {
            // The side is picked with even odds. It sets both the spawn range and, in
            // ConfettiCoroutine, the sign of the horizontal drift.
            bool _leftSide = Random.Range(0.0f, 1.0f) < 0.5f;
            ConfettiVFX _newConfetti = Instantiate(m_Confetti, transform);
            float SpawnX = _leftSide ?
                Random.Range(m_GameFeel.ConfettiLeftSpawnXMin, m_GameFeel.ConfettiLeftSpawnXMax) :
                Random.Range(m_GameFeel.ConfettiRightSpawnXMin, m_GameFeel.ConfettiRightSpawnXMax);
            _newConfetti.transform.localPosition = new Vector3(SpawnX, m_GameFeel.ConfettiSpawnYPos, 0);
            StartCoroutine(ConfettiCoroutine(_newConfetti, _leftSide));
        }
    }

    private IEnumerator ConfettiCoroutine(ConfettiVFX confetti, bool leftSide)
    {
        yield return new WaitForSeconds(Random.Range(0f, m_GameFeel.ConfettiSpawnMaxInterval));
        var xTween = confetti.transform.DOScaleX(-1, Random.Range(m_GameFeel.ConfettiSpinMinTime, m_GameFeel.ConfettiSpinMaxTime)).SetLoops(-1, LoopType.Restart);
        float _yPos = confetti.transform.localPosition.y;
        float _xSpeed = Random.Range(m_GameFeel.ConfettiXMin,m_GameFeel.ConfettiXMax) ;
        // Reverses the drift for left-side pieces, so the two sides move in opposite directions.
        if(leftSide) { _xSpeed *= -1; }
        float _ySpeed = Random.Range(m_GameFeel.ConfettiYMin,m_GameFeel.ConfettiYMax); 
        float _rotInc = Random.Range(m_GameFeel.ConfettiRotMin,m_GameFeel.ConfettiRotMax);
        var wait_for_fixed = new WaitForFixedUpdate();
        yield return wait_for_fixed;
        while(_yPos > m_GameFeel.ConfettiYCutOff) 
        {
            Vector3 _newPos = confetti.transform.localPosition;
            _newPos.x += _xSpeed;
            // Vertical speed grows by deltaTime times ConfettiSpeedMult and is then subtracted
            // from y, so a piece falls faster over time. For example, with speed 0.1, multiplier 1
            // and a 0.02 s step, the speed becomes 0.12 and y drops 0.12 in that step.
            _ySpeed += Time.deltaTime * m_GameFeel.ConfettiSpeedMult;
            _newPos.y -= _ySpeed;
            confetti.transform.localPosition = _newPos;
            _yPos = _newPos.y;

            Vector3 _rotForce = confetti.transform.rotation.eulerAngles;
            _rotForce.z += Time.deltaTime * _rotInc;
            confetti.transform.eulerAngles = _rotForce;
            yield return wait_for_fixed;
        }
        // The spin tween loops forever, so it is killed before the piece is destroyed.
        xTween.Kill();
        Destroy(confetti.gameObject);
    }
}
