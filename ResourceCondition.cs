/// <summary>
/// Wraps a Resource and passes when that resource's own evaluate passes, exposing it through the
/// Resource property. The static factories build the wrapped resource with the given amount
/// negated; for example, createGoldCondition(3) wraps a GoldResource of -3.
/// </summary>
[SerializeAll]
class ResourceCondition : CurrentCharacterCondition
{
    private Resource condition;

    public ResourceCondition() { }

    /// <summary>
    /// The resource is stored as given and every evaluate call delegates to it, so a null resource
    /// fails at evaluation rather than here.
    /// </summary>
    public ResourceCondition(Resource condition)
    {
        this.condition = condition;
    }

    public Resource Resource
    {
        get { return condition; }
    }

    public override bool evaluate()
    {
        return condition.evaluate();
    }

    /// <summary>
    /// Negation happens only in these factories: the resource receives the opposite of the
    /// argument, so passing a negative value yields a positive resource amount.
    /// </summary>
    public static ResourceCondition createDiplomacyEvidenceResourceCondition(int condition)
    {
        return new ResourceCondition(new DiplomacyEvidenceResource(-condition));
    }

    public static ResourceCondition createDiplomacyLeadResourceCondition(int condition)
    {
        return new ResourceCondition(new DiplomacyLeadResource(-condition));
    }

    public static ResourceCondition createMagicEvidenceResourceCondition(int condition)
    {
        return new ResourceCondition(new MagicEvidenceResource(-condition));
    }

    public static ResourceCondition createMagicLeadResourceCondition(int condition)
    {
        return new ResourceCondition(new MagicLeadResource(-condition));
    }

    public static ResourceCondition createCombatEvidenceResourceCondition(int condition)
    {
        return new ResourceCondition(new CombatEvidenceResource(-condition));
    }

    public static ResourceCondition createCombatLeadResourceCondition(int condition)
    {
        return new ResourceCondition(new CombatLeadResource(-condition));
    }

    public static ResourceCondition createGoldCondition(int condition)
    {
        return new ResourceCondition(new GoldResource(-condition));
    }

    /// <summary>
    /// The battle factories also pass null and false as extra arguments to their resource
    /// constructors.
    /// </summary>
    public static ResourceCondition createBattleEngadedCondition(int condition)
    {
        return new ResourceCondition(new BattleEngadedResource(-condition, null, false));
    }

    public static ResourceCondition createBattleWonCondition(int condition)
    {
        return new ResourceCondition(new BattleWonResource(-condition, null, false));
    }

    public static ResourceCondition createVictoryPointsCondition(int condition)
    {
        return new ResourceCondition(new VictoryPointsResource(-condition));
    }
}
