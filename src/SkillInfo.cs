using System.Collections.Generic;

/// <summary>
/// The skills of a character at the player's skill levels; a new list on every call, so sorting it
/// changes nothing in the table.
/// </summary>
public class SkillInfo
{
    public List<InGameAbilityValueInfo> SkillList = new List<InGameAbilityValueInfo>();
}
