using UnityEngine;

/// <summary>
/// Keeps the attached box collider's size equal to the scale of the given transform.
/// </summary>

[AddComponentMenu("NGUI/Ex/UI/Stretch Collider")]
[ExecuteInEditMode]
public class UIStretchCollider : MonoBehaviour
{
    public Transform mTrans;
    private BoxCollider mCollider;

    void Awake()
	{
        if (mTrans == null)
            mTrans = transform;
        // Only a BoxCollider is resized. With any other collider, Update does nothing.
        if (this.collider is BoxCollider)
        {
            mCollider = (BoxCollider)this.collider;
        }
	}

    void Update()
	{
        if (mCollider == null)
        {
            return;
        }

        // Runs every frame, in edit mode too, so scale changes are tracked.
        mCollider.size = mTrans.localScale;
	}
}
