/*
 * Passes while the roll controller's current potionLockPerRoll differs from the lock type parsed
 * at construction, so it fails exactly when they are equal.
 */
using Logic;

[SerializeAll]
class PotionLockPerRollCondition : CurrentCharacterCondition
{
    private RollDiceController.PotionLockType condition;

    public PotionLockPerRollCondition() { }

    public PotionLockPerRollCondition(string condition)
    {
        this.condition = (EnumUtils.Parse<RollDiceController.PotionLockType>(condition)).Value;
    }

    public override bool evaluate()
    {
       return (condition != RollDiceController.Get.potionLockPerRoll);
    }
}
