/*
 * Keeps a slider reference and a margin as inspector fields; on Start it only logs a deprecation
 * warning.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/Ex/UI/Adjust Slider Background")]
[ExecuteInEditMode]
public class UIAdjustSliderBackground : MonoBehaviour {
	public UISlider parent;
	public float margin = 0;

	private void Start() {
		Debug.LogWarning("Depricated");
	}
}
