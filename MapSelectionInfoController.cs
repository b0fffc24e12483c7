/*
 * Scene-wide singleton that shows one map info popup at a time. Show hides any current popup,
 * instantiates the prefab under this transform, passes in the confirm and cancel actions, then
 * shows the popup at the target.
 */
using System;
using UnityEngine;

public class MapSelectionInfoController : MonoBehaviour
{
	private static MapSelectionInfoController instance;

	private Transform mTrans;

	public GameObject moveInfoPrefab;

	private UIMapSelectionInfo currentInfo;

	public static MapSelectionInfoController Get
	{
		get
		{
			return instance;
		}
	}

	private void Awake()
	{
		// The first instance to wake wins; later copies log a warning and destroy their own
		// object.
		if (instance == null)
		{
			instance = this;
			mTrans = base.transform;
		}
		else
		{
			Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void Show(Transform target, string title, string info, Action onConfirm, Action onCancel)
	{
		if (moveInfoPrefab == null)
		{
			Debug.LogError("MapSelectionInfoController::Show failed - moveInfoPrefab can not be null !!!");
		}
		else if (target == null)
		{
			Debug.LogWarning("MapSelectionInfoController::Show failed - Traget can not be null !!!");
		}
		else
		{
			RemoveCurrentInfo();
			Transform transform = (UnityEngine.Object.Instantiate(moveInfoPrefab) as GameObject).transform;
			currentInfo = transform.GetComponent<UIMapSelectionInfo>();
			transform.parent = mTrans;
			transform.localScale = Vector3.one;
			transform.gameObject.layer = base.gameObject.layer;
			currentInfo.onConfirm = onConfirm;
			currentInfo.onCancel = onCancel;
			currentInfo.Show(target, title, info);
		}
	}

	public void Hide()
	{
		RemoveCurrentInfo();
	}

	private void RemoveCurrentInfo()
	{
		if (currentInfo != null)
		{
			currentInfo.Hide();
		}
		// The reference is dropped either way; the popup's own Hide decides what happens to its
		// object.
		currentInfo = null;
	}
}
