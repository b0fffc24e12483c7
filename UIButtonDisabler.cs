/*
 * Keeps a UIButton's enabled flag, its label color and an optional particle effect in step.
 * Setting isEnabled updates the button, tweens the label to its saved or disabled color, and
 * switches the effect on or off.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Ex/UI/Button Disabler")]
public class UIButtonDisabler : MonoBehaviour
{
	public UIButton button;
	public UILabel label;
	public DeactivableParticleSystem fx;
	private Color baseColor;

	private void Awake() {
		if(button == null) {
			button = gameObject.GetComponent<UIButton>();
		}
		
		if (label) {
			button.defaultColor = Color.white;
			// baseColor keeps the label color read here and is restored whenever the button is
			// enabled.
			baseColor = label.color;
		}
	}
	
	protected void OnEnable ()
	{
		if (!isEnabled)
		{
			UpdateColor(false, true);
			if(fx != null) {
				fx.Deactivate();
			}
		}
	}

	public bool isEnabled {
		get { return button.isEnabled; }
		set { 
			button.isEnabled = value; 
			UpdateColor(value, false);

			if(fx != null) {
				if(button.isEnabled) {
					fx.Activate();
				} else {
					fx.Deactivate();
				}
			}
		}
	}

	public void UpdateColor (bool shouldBeEnabled, bool immediate)
	{
		if (label)
		{
			Color c = shouldBeEnabled ? baseColor : button.disabledColor;
			TweenColor tc = TweenColor.Begin(label.gameObject, 0.15f, c);
			if (immediate)
			{
				// Immediate mode sets the tween's end color at once and stops the tween, so the
				// label jumps instead of fading over 0.15 seconds.
				tc.value = c;
				tc.enabled = false;
			}
		}
	}
	
	public Color disabledColor {
		get { return this.button.disabledColor; }
		set { this.button.disabledColor = value; }
	}
}
