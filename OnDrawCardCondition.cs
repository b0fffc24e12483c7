    /// <summary>
    /// Compares the current character's lastDeckTypeDrawed with the stored string by ordinal
    /// equality, so the deck name must match exactly, including case.
    /// </summary>
    [SerializeAll]
    class OnDrawCardCondition : CurrentCharacterCondition
    {
        private string condition;

        public OnDrawCardCondition() { }

        public OnDrawCardCondition(string condition)
        {
            this.condition = condition;
        }

        public override bool evaluate()
        {
            return GameStateController.Get.currentCharacter.lastDeckTypeDrawed == condition;
        }
    }
