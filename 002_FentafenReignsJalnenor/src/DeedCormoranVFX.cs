/*
 * Shows a message prefab for three seconds and then destroys itself. The DOTween sequence built in
 * Start spawns the message at 0 s and tears everything down at 3 s. The timer pauses while the
 * compendium is open and resumes when it closes, and leaving the narrative tears down early.
 */
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using UnityEngine;

public class DeedCormoranVFX : MonoBehaviour
{
    [SerializeField] private GameObject m_MessagePrefab;
    
    private ServiceRef<CompendiumViewModel> m_CompendiumVM = new ServiceRef<CompendiumViewModel>();
    private ServiceRef<INarrativeViewModel> m_NarrativeVM = new ServiceRef<INarrativeViewModel>();
    private Sequence m_Sequence;
    private GameObject m_Message;
    
    private void Start()
    {
        m_CompendiumVM.Ref.IsActive.Bind(CompendiumVM_IsActiveChanged);
        m_NarrativeVM.Ref.NarrativeExited += DestroyVFX;
        
        m_Sequence = DOTween.Sequence();
        m_Sequence.InsertCallback(0, CreateMessage);
        m_Sequence.InsertCallback(3, DestroyVFX);
    }

    private void CreateMessage()
    {
        m_Message = Instantiate(m_MessagePrefab, this.transform);
    }
    
    private void DestroyVFX()
    {
        // Nulling the sequence makes later visibility callbacks return early, and unsubscribing
        // keeps both view models from calling into the destroyed object.
        m_Sequence?.Kill();
        m_Sequence = null;
        
        m_CompendiumVM.Ref.IsActive.Unbind(CompendiumVM_IsActiveChanged);
        m_NarrativeVM.Ref.NarrativeExited -= DestroyVFX;
        
        Destroy(m_Message);
        Destroy(gameObject);
    }
    
    private void CompendiumVM_IsActiveChanged(bool isVisible)
    {
        if (m_Sequence == null)
            return;
        
        if (isVisible)
        {
            if (m_Sequence.IsPlaying())
            {
                m_Sequence.Pause();
            }
        }
        else
        {
            if (!m_Sequence.IsPlaying())
            {
                m_Sequence.Play();
            }
        }
    }
}
