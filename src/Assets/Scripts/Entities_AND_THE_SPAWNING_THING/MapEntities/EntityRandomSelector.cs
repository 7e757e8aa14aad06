/*
 * Picks one configured object at random, weighted by each slot's chance and skipping slots flagged
 * as used.
 */
using UnityEngine;

[System.Serializable]
public class EntityRandomSelectorSlot
{
    public GameObject obj;

    [HideInInspector]
    public bool used;

    public float chance = 100;
}

public class EntityRandomSelector : GameEntity 
{
    public EntityRandomSelectorSlot[] slots;
    
    public object GetRandom ()
    {
        if (!on)
        {
            return null;
        }

        // If every slot is used, the total stays zero and the method returns null.
        float totalChance = 0;

        // Go through and calc the total chance
        foreach (EntityRandomSelectorSlot s in slots)
        {
            if (s.used)
            {
                continue;
            }
            totalChance += s.chance;
        }
        
        // Randomly select
        float random = Random.Range(0, totalChance);

        totalChance = 0;
        // Go through again and choose this one
        foreach (EntityRandomSelectorSlot s in slots)
        {
            if (s.used)
            {
                continue;
            }
            totalChance += s.chance;
            if (random <= totalChance)
            {
                return s.obj;
            }
        }

        // No value randomly selected?
        return null;
    }
}
