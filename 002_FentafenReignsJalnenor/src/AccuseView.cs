/*
 * Shows a pointing hand over the narrative card, but only while the current node holds a custom
 * element whose uid is CustomType.interrogate_card. Start subscribes to narrative events and to
 * node index changes, and CheckAccuseStatus decides the shared m_JAccuse flag from node data. Each
 * frame Update reads the card zone and x position to set the hand's alpha and rotation.
 * ShakeCoroutine jitters the hand, scaled by the same progress value, for as long as the flag
 * stays set. A choice, a narrative exit or a resume clears the flag and hides the hand.
 */
using Scaffold;


using UnityEngine;
using UnityEngine.UI;

using Unity.VectorGraphics;

using System.Collections;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{       
    public class AccuseView : MonoBehaviour
    {                
        [SerializeField]
        private SVGImage m_HandSprite;
        
        [SerializeField]
        private Transform m_HandParent;
        
        [SerializeField]
        private Transform m_HandPivot;
        
        [SerializeField]
        private float m_ShakeMagnitude = 1.0f;
        
        [SerializeField]
        private float m_XSpeed = 10;
        
        [SerializeField]
        private float m_YSpeed = 25;
       
        /// <summary>
        /// Service references used by Update and CheckAccuseStatus.
        /// </summary>
        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<INarrativeViewModel> m_NarrativeVM;
        ServiceRef<NodeManager> m_NodeManager;

        /// <summary>
        /// Gates Update and keeps ShakeCoroutine looping; every path that clears it also hides the
        /// hand.
        /// </summary>
        bool m_JAccuse;

        /// <summary>
        /// Written by Update and read by ShakeCoroutine, so the shake grows as the card moves
        /// further left.
        /// </summary>
        float m_ProgressToTargetPos;
        
        private Coroutine m_ShakeCoroutine;
               
        #region Public Interface
        private void Start()
        {
            var narrative = Services.Get<INarrativeViewModel>();
            
            if (narrative != null)
            {
                // Delegates run in the order they were added, so on resume Show resets the flag
                // before OnNarrativeResumed checks the node again.
                narrative.NarrativeResumed += Show;
                narrative.NarrativeExited += Hide;
                narrative.ChoiceMade += ClearAccuseStatus;

                narrative.NarrativeResumed += OnNarrativeResumed;
                narrative.NarrativeExited += OnNarrativeExited;
            }
            
            // Rechecks the flag whenever the node index changes, not only on resume.
            m_GameModel.Ref.OnNodeIndexChanged += CheckAccuseStatus;
            m_JAccuse = false;
        }


        private void Update()
        {
            if (!m_JAccuse) return;
            
            if (!(m_NarrativeVM.Ref.CardZone.Value == CardSelectionZones.Left))
            {
                if(m_HandSprite.gameObject.activeSelf)
                    m_HandSprite.gameObject.SetActive(false);
                
                return;
            }
                        
            // Showing the hand again is what starts the shake, and any earlier shake is stopped
            // first so only one runs at a time.
            if(!m_HandSprite.gameObject.activeSelf)
            {
                m_HandSprite.gameObject.SetActive(true);
                
                if (m_ShakeCoroutine != null)
                    StopCoroutine(m_ShakeCoroutine);
                
                m_ShakeCoroutine = StartCoroutine(ShakeCoroutine());
            }

            var cardPosX = m_NarrativeVM.Ref.CardPosition.Value.x;
            
            Color handSpriteColor = Color.white;
            handSpriteColor.a = 0;
            
            m_ProgressToTargetPos = 0;

            // Progress is 0 until x passes -0.25 and reaches 1 at -0.5. For example, x = -0.375
            // gives (0.375 - 0.25) / 0.25 = 0.5, so alpha is 0.5. Nothing here clamps values past
            // -0.5.
            if(cardPosX < -0.25f)
            {                
                m_ProgressToTargetPos = (Mathf.Abs(cardPosX) - 0.25f) / 0.25f;
                handSpriteColor.a = m_ProgressToTargetPos;
            }
            
            m_HandSprite.color = handSpriteColor;

            float handStartRot = -70;
            float handEndRot = 60;
            
            // The angle is -70 + 60 × progress: -70 at progress 0, -40 at 0.5 and -10 at 1.
            float targetRot = handStartRot + (handEndRot * m_ProgressToTargetPos);
            
            m_HandPivot.transform.rotation = Quaternion.Euler(0, 0, targetRot);
        }
        #endregion

        #region Narrative Listener Functions
        private void OnNarrativeResumed(System.Action action)
        {            
            // Rebuilds the flag from the current node after Show has cleared it.
            CheckAccuseStatus(m_GameModel.Ref.CurrentNodeIndex);
        }

        private void OnNarrativeExited()
        {
            m_JAccuse = false;
            m_HandSprite.gameObject.SetActive(false);
        }        
        #endregion

        #region Accuse Functions        
        private void CheckAccuseStatus(int nodeIndex)
        {
            // Scans only the elements of the node at nodeIndex. The first match returns at once,
            // so duplicate matches change nothing.
            var dataCollection = m_NodeManager.Ref.nodeData.load[nodeIndex];
            foreach (DataElement element in dataCollection.values)
            {            
                // Only a BeginBranch element with uid CustomType.interrogate_card enables the hand.
                if(element.type == DataElementType.custom && element.uid == (int)CustomType.interrogate_card)
                {
                    m_JAccuse = true;
                    return;
                }
            }
            
            m_JAccuse = false;
            
            if(m_HandSprite.gameObject.activeSelf)
                m_HandSprite.gameObject.SetActive(false);
            return;
        }

        private void ClearAccuseStatus(bool choice)
        {            
            m_JAccuse = false;
            m_HandSprite.gameObject.SetActive(false);
        }
        #endregion

        #region Show / Hide
        private void Show(System.Action onComplete)
        {
            gameObject.SetActive(true);
            
            m_JAccuse = false;
            m_HandSprite.gameObject.SetActive(false);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }
        #endregion

        #region Coroutine Functions
        /// <summary>
        /// Ends by itself on the first frame after m_JAccuse turns false. Update restarts it when
        /// the hand reappears.
        /// </summary>
        private IEnumerator ShakeCoroutine()
        {   
            float time = 0;
            
            while(m_JAccuse)
            {
                time += Time.deltaTime;
                
                // Sine and cosine at different speeds, each mapped from [-1,1] to [0,1].
                float uniformX = ((1f + Mathf.Sin(time * m_XSpeed)) * 0.5f);
                float uniformY = ((1f + Mathf.Cos(time * m_YSpeed)) * 0.5f);
                
                float offsetX = (-0.5f * m_ShakeMagnitude) + (m_ShakeMagnitude * uniformX);
                // Offsets range over ±magnitude/2 and are then scaled again by magnitude ×
                // progress. With magnitude 1 and progress 0.5, each axis moves at most ±0.25.
                float offsetY = (-0.5f * m_ShakeMagnitude) + (m_ShakeMagnitude * uniformY);
                
                Vector3 newPos = new Vector3(offsetX, offsetY, 0) * (m_ShakeMagnitude * m_ProgressToTargetPos);                
                m_HandSprite.transform.localPosition = newPos;
                
                yield return null; 
            }
        }       
        #endregion
    }
}
