/*
 * One stats button that shows a count against a total as a progress bar and a localised subtitle,
 * with a star for new items and a Clicked event raised from its UI component. Setup sets the total
 * and resets the count, and Set updates the count and the star. Both redraw through Sync, as does
 * activation.
 */
using Scaffold;
using Scaffold.UI;
using System;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class StatsButtonView : LifecycleBehaviour
    {

        [SerializeField]
        private UIComponent m_Button;

        [SerializeField]
        private TextMeshProUGUI m_Title;
        [SerializeField]
        private TextMeshProUGUI m_Subtitle;
        [SerializeField]
        private RosettaPebbleComponent m_SubtitleLoc;

        [SerializeField]
        private RectTransform m_ProgressBar;

        [SerializeField]
        private SVGImage m_Star;
        

        private int m_Count;
        private int m_Max;
        private bool m_HasNew;

        protected override void OnStart()
        {
            base.OnStart();
            m_Button.Ref()?.Clicked.AddListener(Button_Clicked);

            // The subtitle passes through SubtitleLoc_PreLanguageProcess before display, which
            // fills in {count}.
            m_SubtitleLoc.Ref()?.Value.SetPreLanguageProcess(SubtitleLoc_PreLanguageProcess);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            Sync();
        }

        public void Setup(int max)
        {
            m_Count = 0;
            m_Max = max;
            Sync();
        }

        public void Set(int count, bool hasNew)
        {
            m_Count = count;
            m_HasNew = hasNew;
            Sync();
        }

        public event Action Clicked;

        private void Sync()
        {
            // The bar's X scale is count over total, so 3 of 12 gives 0.25; a zero total counts as
            // full (1), which avoids dividing by zero.
            var progress = m_Max == 0 ? 1 : (float)m_Count / (float) m_Max; 
            m_ProgressBar.localScale = m_ProgressBar.localScale.SetX(progress);

            // Refreshing reruns the pre-process, so the subtitle picks up the new numbers.
            m_SubtitleLoc.Ref()?.Value.Refresh();
            m_Star.enabled = m_HasNew;
        }

        private string SubtitleLoc_PreLanguageProcess(string text, int language)
        {
            // With 3 of 12 the placeholder becomes "3/12"; null text stays null.
            return text?.Replace("{count}", $"{m_Count}/{m_Max}");
        }

        private void Button_Clicked(UIClickable clickable)
        {
            Clicked?.Invoke();
        }
    }

}
