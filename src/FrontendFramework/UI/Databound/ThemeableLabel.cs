using FrontendFramework.UI.Databound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FrontendFramework.UI.Databound 
{
    /// <summary>
    /// Databound element representing a Text label
    /// </summary>
    public class ThemeableLabel : ThemeableControll
    {
        /// <summary>
        /// Holds the TextMeshPro text this themed label shows; the field is private, so it is not
        /// set from the inspector.
        /// </summary>
        private TextMeshProUGUI textLabel;
    }
}
