using UnityEngine;

/// <summary>
/// This script once added to a panel will set panelRoot's target and will tween panelRoot to that position
/// </summary>

[AddComponentMenu("NGUI/Ex/UI/Spring Panel")]
public class UISpringPanel : UIDropDownPanel
{
	/// <summary>
	/// Awake takes the spring's scene target as the closed position. Enabling springs to
	/// zeroPosition and destroying springs back.
	/// </summary>
	public SpringPosition panelTween;
    public Vector3 zeroPosition;
    private Vector3 target;
	
    public Vector3 Target
    {
        get { return target; }
        set { target = value; }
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
            // Forward opens to zeroPosition. Backward returns to the target captured in Awake or
            // set through Target.
            panelTween.target = forward ? zeroPosition : target;
            panelTween.enabled = true;
        }
    }
}
