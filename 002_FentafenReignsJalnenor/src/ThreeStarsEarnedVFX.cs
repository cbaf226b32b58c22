/*
 * Plays a self-destroying shower of star prefab copies in the same way as the confetti effect,
 * using its own Stars settings. Streams spawn at intervals under this object, and the object is
 * destroyed after a timeout. Each copy gets a random side, spawn x and uniform scale, then runs a
 * coroutine that waits a random delay and drifts sideways while falling with growing speed and
 * rotating about z, until it is below StarsYCutOff.
 */
using System.Collections;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using UnityEngine;

public class ThreeStarsEarnedVFX : MonoBehaviour
{
    [SerializeField] private GameObject m_ThreeStars;
    private ServiceRef<DesignerVarsComponent> m_DesignerVars;

    private VFXParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.VFX;
    private void Start()
    {
        StartCoroutine(ThreeStarsVFXCoroutine());
    }

    private IEnumerator ThreeStarsVFXCoroutine()
    {
        // For example, with 3 streams and a 0.5 s interval, streams spawn at 0, 0.5 and 1.0 s, and
        // the object is destroyed StarsVFXTimeout seconds after 1.5 s.
        for (int i = 0; i < m_GameFeel.StarsStreams; i++)
        {
            SpawnStars();
            yield return new WaitForSeconds(m_GameFeel.StarsStreamInterval);
        }
        yield return new WaitForSeconds(m_GameFeel.StarsVFXTimeout);
        Destroy(gameObject);
    }

    private void SpawnStars()
    {
        for(int i = 0; i < m_GameFeel.MaxStarsPerStream; i++)
        {
            bool _leftSide = Random.Range(0.0f, 1.0f) < 0.5f;
            var _newStars = Instantiate(m_ThreeStars, transform);
            float SpawnX = _leftSide ?
                Random.Range(m_GameFeel.StarsLeftSpawnXMin, m_GameFeel.StarsLeftSpawnXMax) :
                Random.Range(m_GameFeel.StarsRightSpawnXMin, m_GameFeel.StarsRightSpawnXMax);
            _newStars.transform.localPosition = new Vector3(SpawnX, m_GameFeel.StarsSpawnYPos, 0);
            // Using the same value for x and y keeps the prefab's proportions, and z stays 1.
            var _scale = Random.Range(m_GameFeel.StarsScaleMin, m_GameFeel.StarsScaleMax);
            _newStars.transform.localScale = new Vector3(_scale, _scale, 1);
            StartCoroutine(ThreeStarsCoroutine(_newStars, _leftSide));
        }
    }

    private IEnumerator ThreeStarsCoroutine(GameObject threeStars, bool leftSide)
    {
        // The random start delay staggers the pieces within one stream.
        yield return new WaitForSeconds(Random.Range(0f, m_GameFeel.StarsSpawnMaxInterval));
        float _yPos = threeStars.transform.localPosition.y;
        float _xSpeed = Random.Range(m_GameFeel.StarsXMin,m_GameFeel.StarsXMax);
        if(leftSide) { _xSpeed *= -1; }
        float _ySpeed = Random.Range(m_GameFeel.StarsYMin,m_GameFeel.StarsYMax); 
        float _rotInc = Random.Range(m_GameFeel.StarsRotMin,m_GameFeel.StarsRotMax);
        var wait_for_fixed = new WaitForFixedUpdate();
        // Movement resumes on fixed-update steps, where Time.deltaTime reports the fixed timestep.
        yield return wait_for_fixed;
        while(_yPos > m_GameFeel.StarsYCutOff) 
        {
            Vector3 _newPos = threeStars.transform.localPosition;
            // x moves by a set amount per step, not scaled by time, so horizontal speed depends on
            // the fixed-update rate.
            _newPos.x += _xSpeed;
            _ySpeed += Time.deltaTime * m_GameFeel.StarsSpeedMult;
            _newPos.y -= _ySpeed;
            threeStars.transform.localPosition = _newPos;
            _yPos = _newPos.y;

            Vector3 _rotForce = threeStars.transform.rotation.eulerAngles;
            _rotForce.z += Time.deltaTime * _rotInc;
            threeStars.transform.eulerAngles = _rotForce;
            yield return wait_for_fixed;
        }
        // No tween needs killing here, because the spin is only the z rotation applied above.
        Destroy(threeStars.gameObject);
    }
}
