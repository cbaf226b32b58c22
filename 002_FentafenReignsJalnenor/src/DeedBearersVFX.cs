/*
 * Spawns a glove under this object, slides it in, waves it a set number of times, slides it out,
 * and then destroys both the glove and itself. Start wires the listeners before it builds the
 * glove and the DOTween sequence. The sequence places each tween at an absolute time, and some of
 * the gaps between them are randomised. DestroyVFX is the single teardown path, reached either at
 * the end of the sequence or when the narrative exits. The sequence is paused while the compendium
 * is showing.
 */
using DG.Tweening;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{

  public class DeedBearersVFX : MonoBehaviour
  {
    [SerializeField] private GameObject m_GlovePrefab;
    private ServiceRef<CompendiumViewModel> m_CompendiumVM;
    private ServiceRef<INarrativeViewModel> m_NarrativeVM;
    private Sequence m_Sequence = null;
    private GameObject m_Glove;
    private ServiceRef<DesignerVarsComponent> m_DesignerVars;

    /// <summary>
    /// Read through the service on every access rather than cached, so tuning changes apply to the
    /// next read.
    /// </summary>
    private VFXParameters m_Feel => m_DesignerVars.Ref.GameFeel.VFX;

    private void Start()
    {
      m_CompendiumVM.Ref.IsActive.Bind(CompendiumVM_IsActiveChanged);
      m_NarrativeVM.Ref.NarrativeExited += DestroyVFX;
      
      CreateGlove();
      TriggerSequence();
    }

    private void CreateGlove()
    {
      m_Glove = Instantiate(m_GlovePrefab, transform);
      Vector3 pos = m_Glove.transform.localPosition.SetY(m_Feel.YStart);
      pos.x = m_Feel.XPos;
      m_Glove.transform.localPosition = pos;
      // Sets world rotation, not local, so the first wave tween (which is local) starts from this
      // angle only if the parent is unrotated.
      m_Glove.transform.rotation = Quaternion.Euler(0, 0, m_Feel.WaveAngle);
    }

    private void TriggerSequence()
    {
      m_Sequence = DOTween.Sequence();
      float insertTime = 0;

      // Intro
      float introDuration = RandomiseTime(m_Feel.IntroDuration);
      m_Sequence.Insert(insertTime, m_Glove.transform.DOLocalMoveY(m_Feel.YEnd, introDuration)
        .SetEase(m_Feel.IntroEase));
      insertTime += introDuration;

      // Waving
      float waveDuration = m_Feel.ActiveTime / m_Feel.WaveCount;
      float waveDir = -1;
      for (int i = 0; i < m_Feel.WaveCount; ++i)
      {
        // Angles alternate -WaveAngle, +WaveAngle, and so on. Each tween runs for the plain
        // waveDuration, but the next one starts after a randomised gap, so waves can overlap or
        // pause briefly.
        m_Sequence.Insert(insertTime, m_Glove.transform.DOLocalRotate(new Vector3 (0, 0, m_Feel.WaveAngle * waveDir), 
          waveDuration)
          .SetEase(m_Feel.WaveEase));
        waveDir *= -1; 
        insertTime += RandomiseTime(waveDuration);
      }

      // Exit
      float exitDuration = RandomiseTime(m_Feel.ExitDuration);
      m_Sequence.Insert(insertTime, m_Glove.transform.DOLocalMoveY(m_Feel.YStart, exitDuration)
        .SetEase(m_Feel.ExitEase));
      insertTime += exitDuration;

      // Destroy
      m_Sequence.InsertCallback(insertTime, DestroyVFX);
    }

    private float RandomiseTime(float time)
    {
      // Float Random.Range includes both ends: time 2 with scale 0.25 gives a value from 1.5 to
      // 2.5.
      return time * Random.Range(1 - m_Feel.RandomTimeScale, 1 + m_Feel.RandomTimeScale);
    }

    private void DestroyVFX()
    {
      m_Sequence?.Kill();
      // Nulling makes CompendiumVM_IsActiveChanged return early once teardown has begun.
      m_Sequence = null;
      m_CompendiumVM.Ref.IsActive.Unbind(CompendiumVM_IsActiveChanged);
      m_NarrativeVM.Ref.NarrativeExited -= DestroyVFX;
      Destroy(m_Glove);
      Destroy(gameObject);
    }

    private void CompendiumVM_IsActiveChanged(bool isVisible)
    {
      if (m_Sequence == null)
        return;
      
      // Pauses while the compendium is visible and resumes when it hides; the IsPlaying checks
      // avoid redundant calls.
      if(isVisible)
      {
        if (m_Sequence.IsPlaying())
          m_Sequence.Pause();
      }
      else
      {
        if (!m_Sequence.IsPlaying())
          m_Sequence.Play();
      }
    }

  }
}
