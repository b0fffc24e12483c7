/*
 * Pans a target transform by drag gestures, with momentum after release and optional clamping to
 * its NGUI panel. OnDrag moves the target against the finger and feeds mMomentum. OnPress resets
 * momentum, disables any SpringPosition and, on release, constrains the target. LateUpdate then
 * spends the momentum frame by frame. FlyTo moves the target to a world position, clamped the same
 * way, either instantly or by tween, unless LockFlyTo blocks it.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;
using Holoville.HOTween;

[AddComponentMenu("NGUI/Ex/Interaction/Drag Object")]
public class UIDragObjectEx : MonoBehaviour {
	public float sensitivity = 1.0f;
	public float momentumAmount = 35.0f;
	
	/// <summary>
	/// Target object that will be dragged.
	/// </summary>
	
	public Transform target;
	public float flayToDuration = 0.8f;
	public EaseType flayToEaseType = EaseType.easeOutSine;
	
	/// <summary>
	/// Whether the drag operation will be restricted to be within the panel's bounds.
	/// </summary>
	
	public bool restrictWithinPanel = false;
	
	private UIPanel mPanel;
	private bool mPressed = false;
	private Vector3 mMomentum = Vector3.zero;
	private Bounds mBounds;
	
	private void FindPanel() { 
		mPanel = (target != null) ? UIPanel.Find(target.transform) : null;
		// Without a panel no clamping is possible, so restriction is switched off.
		if (mPanel == null) restrictWithinPanel = false;
	}

	private void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			mPressed = pressed;
			
			if (pressed)
			{
				// Esnure that we don't get stuck with the momentum
				mMomentum = Vector3.zero;
				if (restrictWithinPanel && mPanel == null) FindPanel();
				if (restrictWithinPanel) mBounds = CalculateRelativeBounds (mPanel.cachedTransform, target);

				// Disable the spring movement
				SpringPosition sp = target.GetComponent<SpringPosition>();
				if (sp != null) sp.enabled = false;
			}
			else if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
			{
				mPanel.ConstrainTargetToBounds (target, ref mBounds, false);
			}
		}
	}
	
	private Bounds CalculateRelativeBounds (Transform bounds, Transform parent) {
		// Returns the panel-space bounds of a unit square centred on the target's origin. Pivot
		// (-0.5, 0.5) gives x0 = 0 and y0 = 0, and the halved scale puts the corners at ±0.5 in
		// target space. Each corner goes to world space and then into the panel's local space.
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Matrix4x4 toLocal = bounds.worldToLocalMatrix;
		
		var myScale = Vector2.one;
		var myPivotOffset = new Vector2(-0.5f, 0.5f);
		var myTransform = parent;

		// Adjust by pivot offset
		float x0 = (myPivotOffset.x + 0.5f) * myScale.x;
		float y0 = (myPivotOffset.y - 0.5f) * myScale.y;

		myScale *= 0.5f;
			
		
		var v = new Vector3(x0 - myScale.x, y0 - myScale.y, 0f);
		v = myTransform.TransformPoint(v);
		v = toLocal.MultiplyPoint3x4(v);
		max = Vector3.Max(v, max);
		min = Vector3.Min(v, min);
		
		v = new Vector3(x0 - myScale.x, y0 + myScale.y, 0f);
		v = myTransform.TransformPoint(v);
		v = toLocal.MultiplyPoint3x4(v);
		max = Vector3.Max(v, max);
		min = Vector3.Min(v, min);
		
		v = new Vector3(x0 + myScale.x, y0 - myScale.y, 0f);
		v = myTransform.TransformPoint(v);
		v = toLocal.MultiplyPoint3x4(v);
		max = Vector3.Max(v, max);
		min = Vector3.Min(v, min);

		v = new Vector3(x0 + myScale.x, y0 + myScale.y, 0f);
		v = myTransform.TransformPoint(v);
		v = toLocal.MultiplyPoint3x4(v);
		max = Vector3.Max(v, max);
		min = Vector3.Min(v, min);

		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	private void OnDrag(DragGesture gesture) {
		
		if (gesture.State == GestureRecognitionState.Started) {
			OnPress(true);
		}
		
		if (enabled && NGUITools.GetActive(gameObject) && target != null && mPressed)
		{
			var deltaMove = (Vector2)(gesture.DeltaMove * sensitivity);
			// The gesture delta is negated on both axes, so the target moves opposite to the
			// finger.
			var deltaMoveVector3 = Vector3.left * deltaMove.x + Vector3.down * deltaMove.y;
			// With the default momentumAmount of 35, each drag step adds 0.67 × 0.35 ≈ 0.23 of the
			// move to the momentum.
			mMomentum = Vector3.Lerp(mMomentum, mMomentum + deltaMoveVector3 * (0.01f * momentumAmount), 0.67f);
			
			if (restrictWithinPanel) {
				var before = target.localPosition;
				target.position += deltaMoveVector3;
				
				var after = target.localPosition;
				// Local position is clamped to half the panel's base clip size each way, so a
				// 1000-wide region allows x from -500 to 500. The bounds then shift by the actual
				// move so they keep matching the target.
				after.x = Mathf.Clamp(after.x, -(mPanel.baseClipRegion.z / 2), (mPanel.baseClipRegion.z / 2));
				after.y = Mathf.Clamp(after.y, -(mPanel.baseClipRegion.w / 2), (mPanel.baseClipRegion.w / 2));
				target.localPosition = after;

				mBounds.center = mBounds.center + (target.localPosition - before);
			} else {
				target.position += deltaMoveVector3;
			}
		}
		
		if (gesture.State == GestureRecognitionState.Ended)
		{
			OnPress(false);
		}
	}
	
	private void LateUpdate() {
		
		float delta = RealTime.deltaTime;
		
		if(target == null) {
			return;
		}
		
		if (mPressed)
		{
			// Disable the spring movement
			SpringPosition sp = target.GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		// Apply momentum
		else if (mMomentum.magnitude > 0.0001f)
		{
			if (mPanel == null) FindPanel();

			if (mPanel != null)
			{
				// SpringDampen with strength 9 gives this frame's step and shrinks mMomentum,
				// until its length falls to 0.0001 or below.
				target.position += NGUIMath.SpringDampen(ref mMomentum, 9f, delta);

				if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
				{
					mBounds = CalculateRelativeBounds(mPanel.cachedTransform, target);
					// When ConstrainTargetToBounds returns false, any SpringPosition on the target
					// is switched off.
					if (!mPanel.ConstrainTargetToBounds(target, ref mBounds, false))
					{
						// Disable the spring movement
						SpringPosition sp = target.GetComponent<SpringPosition>();
						if (sp != null) sp.enabled = false;
					}
				}
				return;
			}
		}

		// Reached while pressed, with negligible momentum, or without a panel. The momentum still
		// decays, but the target does not move.
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
	}

	private float lockTime = 0.0f;

	public void LockFlyTo(float duration = 1.0f) {
		// For example, LockFlyTo(1) at Time.time 10 makes FlyTo return early until Time.time
		// reaches 11.
		lockTime = Time.time + duration;
	}

	public void FlyTo(Vector3 worldPos, bool smooth = true) {
		if(lockTime > Time.time) {
			return;
		}

		// OnPress(true) clears momentum, refreshes the bounds and disables any SpringPosition
		// before the move.
		OnPress(true);
		// set target position
		Vector3 startPosition = target.localPosition;
		// The target is placed at the goal only to work out the clamped end position, then put
		// back at its start before the real move.
		target.position = worldPos;
		
		// check clamping
		if (restrictWithinPanel && mPanel != null) {
			mBounds.center = mBounds.center + (target.localPosition - startPosition);
			mPanel.ConstrainTargetToBounds(target, ref mBounds, true);
		}
		Vector3 endPosition = target.position;
		target.localPosition = startPosition;
		
		if(smooth) {
			// Tweens to the end position over flayToDuration with flayToEaseType and no delay.
			target.gameObject.MoveTo(endPosition, flayToDuration, 0, flayToEaseType);
			return;
		} else {
			target.position = endPosition;
		}
	}
}
