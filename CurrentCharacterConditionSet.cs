using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/*
 Condition table: each key is one condition and all must hold; a null or empty table always holds.
   "X": value -> class XCondition (else class X), built with the constructor whose first argument
        takes the value (bool, int, string or table), e.g. {"Wounded": true, "Location": "Novigrad"}.
        Further constructor arguments are read from the same table by their parameter names
        ("OnAction"/"OnAnyAction": "submited", "notSubmited"); keys starting lowercase are such
        arguments, not conditions. "NewTurn": any value (no argument).
   "EnemySlain": a Card.Type name or a list of them (EnemySlainCondition reads it from the table).
   DiplomacyEvidence, DiplomacyLead, MagicEvidence, MagicLead, CombatEvidence, CombatLead, Gold,
        BattleEngaded, BattleWon, VictoryPoints: int, the least amount (ResourceCondition.create*).
   "And": a condition table or a list of them, nested.
*/
[SerializeAll]
public class CurrentCharacterConditionSet : CurrentCharacterCondition
{
    private List<CurrentCharacterCondition> conditions = new List<CurrentCharacterCondition>();

    public IEnumerable<CurrentCharacterCondition> Conditions
    {
        get { return conditions; }
    }

    /// <summary>
    /// Returns the first LocationCondition in list order, searching nested sets depth-first, or
    /// null when there is none.
    /// </summary>
    public LocationCondition locationCondition
    {
        get
        {
            foreach (CurrentCharacterCondition condition in conditions)
            {
                CurrentCharacterConditionSet set = condition as CurrentCharacterConditionSet;
                LocationCondition location = set != null ? set.locationCondition : condition as LocationCondition;
                if (location != null)
                {
                    return location;
                }
            }
            return null;
        }
    }

    public override bool evaluate()
    {
        // An empty set holds, since TrueForAll is true for an empty list.
        return conditions.TrueForAll(condition => condition.evaluate());
    }

    public static CurrentCharacterConditionSet create(Hashtable json)
    {
        CurrentCharacterConditionSet set = new CurrentCharacterConditionSet();
        if (json == null)
        {
            return set;
        }
        foreach (DictionaryEntry entry in json)
        {
            string key = (string)entry.Key;
            // Lowercase keys are constructor arguments of a sibling condition and are read in
            // build.
            if (char.IsLower(key[0]))
            {
                continue;
            }
            if (key == "And")
            {
                // A single table is wrapped so that "And" can take a table or a list, and each
                // entry becomes a nested set.
                foreach (Hashtable nested in entry.Value as ArrayList ?? new ArrayList { entry.Value })
                {
                    set.conditions.Add(create(nested));
                }
            }
            else
            {
                set.conditions.Add(build(key, entry.Value, json));
            }
        }
        return set;
    }

    private static CurrentCharacterCondition build(string key, object value, Hashtable json)
    {
        Assembly assembly = typeof(CurrentCharacterCondition).Assembly;
        Type type = assembly.GetType(key + "Condition") ?? assembly.GetType(key);
        if (type != null && typeof(CurrentCharacterCondition).IsAssignableFrom(type))
        {
            ConstructorInfo[] constructors = type.GetConstructors();
            // A class with only parameterless constructors ignores the value, as NewTurn does.
            if (constructors.All(c => c.GetParameters().Length == 0))
            {
                return (CurrentCharacterCondition)Activator.CreateInstance(type);
            }
            foreach (ConstructorInfo constructor in constructors)
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length == 0)
                {
                    continue;
                }
                Type first = parameters[0].ParameterType;
                // The value goes to a matching first parameter. If the first parameter is a
                // Hashtable, it gets the whole table instead.
                object arg = first.IsInstanceOfType(value) ? value : first == typeof(Hashtable) ? json : null;
                if (arg != null)
                {
                    // Later parameters are read from the table by name, or else take their default
                    // values.
                    return (CurrentCharacterCondition)constructor.Invoke(parameters.Select((p, i) => i == 0 ? arg : json[p.Name] ?? p.DefaultValue).ToArray());
                }
            }
        }
        // When the key is not a condition class, ResourceCondition.createXResourceCondition is
        // tried, then createXCondition, with the value. For example, "Gold": 3 sets the least
        // amount of gold.
        MethodInfo factory = typeof(ResourceCondition).GetMethod("create" + key + "ResourceCondition") ?? typeof(ResourceCondition).GetMethod("create" + key + "Condition");
        if (factory == null)
        {
            throw new ArgumentException("Unknown condition: " + key);
        }
        return (CurrentCharacterCondition)factory.Invoke(null, new[] { value });
    }
}
