using System;
using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Base of the themed part renderers. The constructor touches no theme API, so the themed
    /// singletons can be created while visual styles are off.
    /// </summary>
    public abstract class WindowsVisualStyleRenderer
    {
        /// <summary>
        /// Part numbers of the EDIT theme class.
        /// </summary>
        protected enum EditPart
        {
            EP_EDITTEXT = 1,
            EP_BACKGROUNDWITHBORDER = 5,
        }

        /// <summary>
        /// States of EP_EDITTEXT.
        /// </summary>
        protected enum EditState
        {
            EPSN_NORMAL = 1,
            EPSH_HOT = 2,
            EPSD_DISABLED = 4,
            EPSF_FOCUSED = 5,
            EPSR_READONLY = 6,
        }

        /// <summary>
        /// States of EP_BACKGROUNDWITHBORDER.
        /// </summary>
        protected enum BackgroundWithBorderState
        {
            EBWBS_NORMAL = 1,
            EBWBS_HOT = 2,
            EBWBS_DISABLED = 3,
            EBWBS_FOCUSED = 4,
        }

        /// <summary>
        /// VisualStyleRenderer holds a theme handle bound to its thread, so the cache is per thread.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, VisualStyleRenderer> renderers;

        /// <summary>
        /// Null when the element is not defined by the current theme.
        /// </summary>
        protected VisualStyleRenderer GetRenderer(VisualStyleElement element)
        {
            if (!IsElementDefined(element)) {
                return null;
            }
            if (renderers == null) {
                renderers = new Dictionary<string, VisualStyleRenderer>();
            }
            string key = element.ClassName + "/" + element.Part + "/" + element.State;
            VisualStyleRenderer renderer;
            if (!renderers.TryGetValue(key, out renderer)) {
                renderers.Add(key, renderer = new VisualStyleRenderer(element));
            }
            return renderer;
        }

        public static bool IsElementDefined(VisualStyleElement element)
        {
            return VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(element);
        }
    }
}
