/*
 * Shows a slider's 0–1 value as a whole-number percentage, so 0.456 is shown as 46.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SliderTextDisplay : MonoBehaviour
{
    public Slider Slider;
    public TextMeshProUGUI Text;


    public void SliderValueChanged()
    {
        Text.text = Mathf.RoundToInt(Slider.value * 100.0f).ToString();
    }


}
