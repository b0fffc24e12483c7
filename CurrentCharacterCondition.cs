// A predicate over the live game state, mostly about the current character; saved with bound triggers.
[SerializeAll]
public abstract class CurrentCharacterCondition
{
    public abstract bool evaluate();
}
