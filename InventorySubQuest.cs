/*
 * Renders one side or support quest into labels: a state prefix and colour, the localized short
 * body, a use counter when maxUseCount is positive, the resource text and, if that label exists,
 * the victory points.
 */
using UnityEngine;

public class InventorySubQuest : MonoBehaviour {
	public UILabel Name;
	public UILabel Resource;
	public UILabel VictoryPoints;

	private Color defaultColor = Color.black;
	private Color failColor = Color.red;
	private Color doneColor = NGUIText.ParseColor ("d87000", 0);
	private Color countOfColor = NGUIText.ParseColor ("FF9500", 0);

	public void renderEmpty(){
		Name.text = string.Empty;
		Resource.text = string.Empty;
		// VictoryPoints is optional, so it is checked for null before each write.
		if(VictoryPoints != null)
		{
			VictoryPoints.text = string.Empty;
		}
	}
	public void render(SideQuest sideQuest){	

		if(sideQuest.state == TaskPanert.State.DONE)
		{
			Name.text = "[Done] ";
			Name.color = doneColor;
		}else if(sideQuest.state == TaskPanert.State.FAILED)
		{
			Name.text = "[Failed] ";
			Name.color = failColor;
		}else{
			Name.text = string.Empty;	
			Name.color = defaultColor;
		}

		Name.text += DynamicLocalization.Localize(sideQuest.shortBody);
		if(sideQuest.maxUseCount > 0)
		{
			// For quests still open, the counter is wrapped in an NGUI colour tag built from
			// countOfColor and closed by [-]; done or failed quests get it uncoloured. Example:
			// useCount 1 and maxUseCount 3 fill the CountOf format with 1 and 3.
			string format = (sideQuest.state == TaskPanert.State.DONE || sideQuest.state == TaskPanert.State.FAILED) ? " {0}" : "[{1}] {0}[-]";
			Name.text += string.Format(
				format, 
				string.Format(DynamicLocalization.instance.Get("CountOf"), sideQuest.useCount, sideQuest.maxUseCount),
				NGUIText.EncodeColor(countOfColor));
		}
	   
		Resource.text = DynamicLocalization.Localize(sideQuest.shortResource);

		if(VictoryPoints != null)
		{
			VictoryPoints.text = string.Format("{0}", sideQuest.victoryPoints);
		}
	}
}
