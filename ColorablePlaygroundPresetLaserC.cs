/*
 * Swaps the gradient of every PlaygroundPresetLaserC under this object between a default and a
 * toggled gradient, and returns to the default on each enable.
 */
using UnityEngine;

public class ColorablePlaygroundPresetLaserC : MonoBehaviour {
	
	public Gradient defaultColor;
	public Gradient toggleColor;
	bool toggle = false;
	
	void OnEnable()
	{
		toggle = false;
		SetColor(defaultColor);
	}
	
	public void Toggle()
	{
		toggle = !toggle;
		SetColor(!toggle?defaultColor:toggleColor);
	}
	
	public void ToggleOn()
	{
		toggle = true;
		SetColor(toggleColor);
	}
	
	public void ToggleOff()
	{
		toggle = false;
		SetColor(defaultColor);
	}
	
	public void SetColor(Gradient color)
	{
		// Components are gathered afresh on each call, so lasers added later are included.
		PlaygroundPresetLaserC[] l = GetComponentsInChildren<PlaygroundPresetLaserC>();
		foreach (PlaygroundPresetLaserC p in l)
		{
			p.laserColor = color;
		}
	}
	
}
