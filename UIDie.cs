/*
 * Shows the die with the material DiceController names for a dice mode, and hides the whole object
 * when that name is null or empty.
 */
using UnityEngine;

public class UIDie:MonoBehaviour
{
	public GameObject die;
	
	void Start() {
		
	}

	public void Render(DiceController.Mode diceMode) {
		var materialName = DiceController.Get.materialNameByMode(diceMode);
		if(string.IsNullOrEmpty(materialName)) {
			NGUITools.SetActive(this.gameObject, false);
		} else {
			die.renderer.material = Dice.material(materialName);
			NGUITools.SetActive(this.gameObject, true);
		}
	}
}
