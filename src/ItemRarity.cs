using System;

/// <summary>
/// How rare an item is: name is its localisation key, weight its share in the reward draw.
/// </summary>
[Serializable]
public class ItemRarity
{
    public string name;
    public int weight;
}
