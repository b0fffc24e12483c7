/*
 * Passes when whether the shared discardedGoodFateCardsByNotDadnelion collection is non-empty
 * matches the stored flag; with the flag true, a single recorded card is enough.
 */
using Logic;

    class AvaiableFateGoodCardDiscardedByNotDandelionCondition : CurrentCharacterCondition
    {
        private bool condition;

        public AvaiableFateGoodCardDiscardedByNotDandelionCondition() { }

        public AvaiableFateGoodCardDiscardedByNotDandelionCondition(bool condition)
        {
            this.condition = condition;
        }

        public override bool evaluate()
        {
            return (GameStateController.Get.discardedGoodFateCardsByNotDadnelion.Count > 0) == condition;
        }
    }
