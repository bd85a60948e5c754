using System.Collections.Generic;
using UnityEngine;

namespace Dandara.Analytics
{
    /// <summary>
    /// The analytics debug panel over the map: a quick preview of the view under the pointer and
    /// the list of views the user clicked, drawn with IMGUI.
    /// </summary>
    public class AnalyticsViewManager : Singleton<AnalyticsViewManager>
    {
        private readonly List<AnalyticsViewContent> _shown = new List<AnalyticsViewContent>();
        private AnalyticsViewContent _fastShown = null;

        /// <summary>
        /// Adds the view to the panel's list, once.
        /// </summary>
        public void AddShowContent(AnalyticsViewContent content)
        {
            if (content != null && !_shown.Contains(content))
            {
                _shown.Add(content);
            }
        }

        /// <summary>
        /// Shows the view as the preview, replacing the previous one.
        /// </summary>
        public void FastShowContent(AnalyticsViewContent content)
        {
            _fastShown = content;
        }

        private void OnGUI()
        {
            // Destroyed views compare equal to null and leave the panel.
            _shown.RemoveAll(content => content == null);

            if (_fastShown != null)
            {
                _fastShown.GUI();
            }
            foreach (AnalyticsViewContent content in _shown)
            {
                content.GUI();
            }
        }
    }
}
