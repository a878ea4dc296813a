using System.Collections.Generic;

/// <summary>
/// Localization terms of the adjectives in generated item names, read by XmlSerializer from
/// ItemName/Adjectives. Each list is indexed at random, so none may be empty.
/// </summary>
public class ItemNameAdjectives
{
    public List<string> commonWeapon = new List<string>();
    public List<string> commonOther = new List<string>();
    public List<string> uncommonWeapon = new List<string>();
    public List<string> uncommonOther = new List<string>();
    public List<string> rareAndEpic = new List<string>();
    public List<string> legendary = new List<string>();
}
