/*
 * Each createButton call instantiates ButtonPrefab under ParentPrefab, gives it a numbered label
 * and a 180 by 42 size at unit scale, and flags the parent's UIGrid to lay out again.
 * AllignButtons only requests that layout.
 */
using UnityEngine;

/// <summary>
/// Creates buttons in a grid.
/// </summary>
public class UIButtonCreator : MonoBehaviour
{
	public GameObject ButtonPrefab;
	public GameObject ParentPrefab;
	
	private float position;
	private int optionId;
	
	public void createButton()
	{
		GameObject o = (GameObject)Instantiate(ButtonPrefab);
		o.transform.parent = ParentPrefab.transform;
		// The label number comes from optionId, which starts at 0 and rises by one per button.
		o.GetComponentInChildren<UILabel>().text = "Przycisk " + optionId;
		o.GetComponent<UISprite>().width = 180;
		o.GetComponent<UISprite>().height = 42;
		o.GetComponent<UISprite>().transform.position = new Vector2(0f, 0f);
		o.GetComponent<UISprite>().transform.localScale = new Vector3(1, 1, 1);
		ParentPrefab.GetComponent<UIGrid>().repositionNow = true;
		optionId++;
	}
	
	public void AllignButtons()
	{
		ParentPrefab.GetComponent<UIGrid>().repositionNow = true;
	}
}
