/*
 * Shows health as pooled full and empty icons cloned from hidden templates under the templates'
 * parent. Init grows both pools to the maximum. SetHealth clamps the value to that maximum, shows
 * a full icon for each point and an empty icon for each missing point, and records the new value.
 */
#nullable enable
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    public class HealthView : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_ItemTemplate = null!;

        [SerializeField]
        private GameObject m_EmptyItemTemplate = null!;

        private readonly List<GameObject> m_Items = new();
        private readonly List<GameObject> m_EmptyItems = new();
        private int m_MaxHealth = 0;
        private int m_Health = 0;

        protected void Awake()
        {
            m_ItemTemplate.Ref()?.SetActive(false);
            m_EmptyItemTemplate.Ref()?.SetActive(false);
        }

        public void Init(int maxHealth)
        {
            m_MaxHealth = maxHealth;

            // The pools only grow, so calling Init again reuses icons that already exist.
            while (m_Items.Count < m_MaxHealth)
            {
                var newItem = Instantiate(m_ItemTemplate, m_ItemTemplate.transform.parent, false);
                newItem.name = m_ItemTemplate.name;
                newItem.gameObject.SetActive(false);
                m_Items.Add(newItem);
            }

            while (m_EmptyItems.Count < m_MaxHealth)
            {
                var newItem = Instantiate(m_EmptyItemTemplate, m_EmptyItemTemplate.transform.parent, false);
                newItem.name = m_EmptyItemTemplate.name;
                newItem.gameObject.SetActive(false);
                m_EmptyItems.Add(newItem);
            }

            // m_Health still holds its earlier value here (0 on first use), so the full icons stay
            // hidden until SetHealth runs.
            PlayInitAnimation();
        }

        public void SetHealth(int health)
        {
            // Only the upper bound is clamped. With a maximum of 3, SetHealth(5) shows three full
            // icons, and a negative value shows only empty ones.
            health = Mathf.Min(health, m_MaxHealth);
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].SetActive(i < health);
                // Uses the full pool's index for the empty pool, which relies on Init keeping both
                // lists the same length.
                m_EmptyItems[i].SetActive(i >= health);
            }

            var oldHealth = m_Health;
            m_Health = health;

            PlayHurtAnimation(oldHealth, health);

        }

        private void PlayInitAnimation()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].SetActive(i < m_Health);
            }
        }

        private void PlayHurtAnimation(int oldHealth, int newHealth)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].SetActive(i < newHealth);
            }
        }
    }
}
