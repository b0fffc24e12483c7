// The start's scene: the dice (thrower, gestures, stage) and the roll panels with their result tiles and success slots.
using UnityEngine;

static partial class Scene
{
    static void Dice()
    {
        var dice = Single<DiceController>(Root("Dice"), "DiceController");
        Add<global::Dice>(dice.gameObject);
        Add<FastSwipeRecognizer>(dice.gameObject);
        Add<ShakeRecognizer>(dice.gameObject);
        Add<TapRecognizer>(dice.gameObject);
        dice.diceCamera = Add<Camera>(dice.gameObject, "Dice Camera");

        var roll = Single<RollDiceController>(ui, "RollDice");
        roll.rollResultPanel = Add<UIAnimatedToogle>(roll.gameObject, "ResultPanel", false);
        Add<UIPanel>(roll.rollResultPanel.gameObject);
        var panel = roll.rollResultPanel.gameObject;
        roll.rollExecutionCardSlot = Obj("ExecutionCard", panel);
        roll.rollResultCardSlot = Obj("ResultCard", panel);
        roll.resultPanel = Add<UIRollResultPanel>(panel, "Results");
        roll.resultPanel.grid = Add<UIGrid>(roll.resultPanel.gameObject, "Grid");
        Add<UIScrollView>(roll.resultPanel.gameObject);
        Add<UIPanel>(roll.resultPanel.gameObject);
        var item = roll.resultPanel.rollResultItemPrefab = Prefab("ResultItem");
        Add<UIRollResultItem>(item).highlite = Highlight(item);
        Add<UIRollResultDropItem>(item);
        Add<SideName>(item);
        Add<Rigidbody>(item);
        Add<BoxCollider>(item).tag = "Result";
        roll.succesPanel = Add<UIRollSuccesPanel>(panel, "Success");
        roll.succesPanel.row1 = Row(roll.succesPanel.gameObject, "Row1");
        roll.succesPanel.row2 = Row(roll.succesPanel.gameObject, "Row2");
    }

    // A row of success slots: two headers, an "or" and the dice slots between them.
    static UIRollSuccesRow Row(GameObject parent, string name)
    {
        var row = Add<UIRollSuccesRow>(parent, name);
        for (int i = 1; i <= 8; i++)
        {
            var slot = Add<UIRollSuccesSlot>(row.gameObject, "Slot" + i);
            Add<UIDragDropContainer>(slot.gameObject);
            slot.highlite = Highlight(slot.gameObject);
            Add<BoxCollider>(slot.gameObject);
            row.slots.Add(slot);
        }
        return row;
    }

    static DeactivableParticleSystem Highlight(GameObject parent)
    {
        var h = Add<DeactivableParticleSystem>(parent, "highlite");
        Add<ColorablePlaygroundPresetLaserC>(h.gameObject);
        return h;
    }

    // Names a result tile after its dice side (Sword, Shield, Sign, Dodge, Empty...), so the console drags one by what it shows.
    class SideName : MonoBehaviour
    {
        void LateUpdate()
        {
            var ds = GetComponent<UIRollResultItem>().ds;
            if (ds != null && name != ds.ToString()) name = ds.ToString();
        }
    }
}
