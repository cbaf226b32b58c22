/*
 * Tints the image once at start with a random colour from a non-empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfettiVFX : MonoBehaviour
{
    [SerializeField] private Image m_Image;
    [SerializeField] private List<Color> m_Colors;

    private void Start()
    {
        m_Image.color = m_Colors[Random.Range(0, m_Colors.Count)];
    }
}
