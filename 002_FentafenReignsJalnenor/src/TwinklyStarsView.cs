/*
 * Scatters 100 copies of a star image at random points inside this RectTransform in Start. Each
 * frame, it scales every star by Perlin noise sampled at the star's position plus unscaled time,
 * so the stars pulse independently. The template is hidden in Awake, and only the copies are
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class TwinklyStarsView : MonoBehaviour
    {
        [SerializeField] private Image m_StarTemplate;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private float m_Scale = 1f;
        [SerializeField] private FloatRange m_Size = new FloatRange(0.5f, 1f);

        private readonly Image[] m_Stars = new Image[ms_NumStars];
        /// <summary>
        /// Sets the fixed length of the star array above.
        /// </summary>
        private const int ms_NumStars = 100;

        protected void Awake()
        {
            m_StarTemplate.Ref()?.gameObject.SetActive(false);
        }

        protected void Start()
        {
            if (m_StarTemplate == null)
                return;

            var bounds = new Vector3[4];
            (transform as RectTransform).GetLocalCorners(bounds);
            // GetLocalCorners returns bottom-left, top-left, top-right and bottom-right, so
            // corners 0 and 3 give the x range and corners 0 and 1 the y range.
            float minX = bounds[0].x;
            float maxX = bounds[3].x;
            float minY = bounds[0].y;
            float maxY = bounds[1].y;

            for (int i = 0; i < m_Stars.Length; ++i)
            {
                var position = new Vector3(Mathf.Lerp(minX, maxX, Random.value), Mathf.Lerp(minY, maxY, Random.value), 0.0f);
                var star = GameObject.Instantiate(m_StarTemplate, transform, false);
                star.transform.localPosition = position;
                star.gameObject.SetActive(true);
                m_Stars[i] = star;
            }
        }

        protected void Update()
        {
            float time = Time.unscaledTime * m_Speed;

            for (int i = 0; i < m_Stars.Length; ++i)
            {
                var position = m_Stars[i].transform.localPosition;
                // m_Scale sets how far apart neighbouring stars sample the noise, and m_Speed how
                // fast the sample point drifts. For example, a noise value of 0.5 with a size
                // range of 0.5 to 1 gives a scale of 0.75.
                float x = position.x * m_Scale + time;
                float y = position.y * m_Scale + time;
                float noiseValue = Mathf.PerlinNoise(x, y);
                float scale = Mathf.Lerp(m_Size.Min, m_Size.Max, noiseValue);
                m_Stars[i].transform.localScale = new Vector3(scale, scale, 1.0f);
            }
        }
    } // class
} // namespace
