/*
 * Picks a random coin sprite once at start. When OnlyGold is set before Start only index 0 is
 * used, otherwise index 0 to 2, because the upper bound is exclusive.
 */
using System.Collections.Generic;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;

public class CoinVFX : MonoBehaviour
{
    [SerializeField] private SVGImage m_Image;
    [SerializeField] private List<Sprite> m_Sprites;


    private bool m_OnlyGold;
    public bool OnlyGold { get => m_OnlyGold; set => m_OnlyGold = value; }

    private void Start()
    {
        var maxRange = m_OnlyGold ? 1 : 3;

        m_Image.sprite = m_Sprites[Random.Range(0,maxRange)];
    }
}
