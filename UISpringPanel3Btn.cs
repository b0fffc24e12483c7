using UnityEngine;

/// <summary>
/// This script once added to a panel will set panelRoot's target and will tween panelRoot to that position
/// </summary>

[AddComponentMenu("NGUI/Ex/UI/Spring Panel")]
public class UISpringPanel3Btn : UIDropDownPanel3Btn
{
	public SpringPosition panelTween;
    private Vector3 target;
	
    public Vector3 Target
    {
        // Also moves the spring's object there at once. panelTween must be assigned before this
        // setter is used.
        set
        {
            target = value;
            panelTween.transform.localPosition = value;
        }
    }

    void Awake()
	{
        if (panelTween)
            target = panelTween.target;
	}

	protected void Start() 
	{
		base.Start();
		
		// Set up on finished tween for panelroot
		tween = GetComponent<TweenAlpha>();
		if(tween)
			EventDelegate.Set(tween.onFinished, OnFinishedTween);
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
        panelTween = null;
	}

	protected override void animateDestroy() 
	{
		base.animateDestroy();
		
        tweenSpring(false);
	}

    protected void OnEnable()
    {
        base.OnEnable();
        tweenSpring(true);
    }

    protected void tweenSpring(bool forward)
    {       
        if (panelTween)
        {
            // The open position is always the origin here.
            panelTween.target = forward ? Vector3.zero : target;
            panelTween.enabled = true;
        }
    }
}
