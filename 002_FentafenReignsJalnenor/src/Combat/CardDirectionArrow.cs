/*
 * Shows exactly one of five arrow objects, whichever matches the movement direction of the card on
 * a parent object. The card is looked up once in Start, and Update then refreshes the arrows every
 * frame from that card's Direction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;
using Scaffold.UI;
using Scaffold;
using TMPro;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public sealed class CardDirectionArrow : MonoBehaviour
    {
        [SerializeField] public GameObject m_FarLeft;
        [SerializeField] public GameObject m_Left;
        [SerializeField] public GameObject m_Center;
        [SerializeField] public GameObject m_Right;
        [SerializeField] public GameObject m_FarRight;

        private MinigameCard m_Card;

        private void Start()
        {
            m_Card = gameObject.GetComponentInParent<MinigameCard>();
        }

        private void Update()
        {
            // An arrow is active only when Direction equals its exact vector, so (-1, 1) turns on
            // m_Left alone. Any other vector, such as (0, -1), hides all five. When Ref() gives
            // null, each comparison is false and every arrow is hidden.
            m_FarLeft.SetActive(m_Card.Ref()?.Direction == new Vector2(-1, 0));
            m_Left.SetActive(m_Card.Ref()?.Direction == new Vector2(-1, 1));
            m_Center.SetActive(m_Card.Ref()?.Direction == new Vector2(0, 1));
            m_Right.SetActive(m_Card.Ref()?.Direction == new Vector2(1, 1));
            m_FarRight.SetActive(m_Card.Ref()?.Direction == new Vector2(1, 0));
        }
    }
}
