using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FrontendFramework.UI.Databound
{
    /// <summary>
    /// UI Theme data object.
    /// Stores common settings for UI elements across an app
    /// 
    /// Values help to populate a user interface with a consistant style and look.
    /// </summary>
    public class UIThemeData: ScriptableObject
    {
        [Header("General Background Sprite")]
        public Sprite buttonSprite;
        /// <summary>
        /// Image type used together with buttonSprite.
        /// </summary>
        public Image.Type spriteType;
        
        public TMP_FontAsset font;

        public FontStyles fontStyle;

        [Header("Checkbox")]
        public Sprite checkmarkSprite;
        
        [Header("Slider")]
        public Sprite track;
        public Sprite trackFill;
        public Sprite handle;
        
        /// <summary>
        /// New theme assets start with Unity's default color block.
        /// </summary>
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        [Header("Font")]
        public Color labelColor = Color.black;

        /// <summary>
        /// Defaults below apply only when a new theme asset is created.
        /// </summary>
        public float fontSize = 30f;
        
        public Color trackColor = Color.white;
        public Color trackFillColor = Color.white;
        public Color handleColor = Color.white;
    }
}
