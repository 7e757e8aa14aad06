/*
 * Keeps a set of named integer counters on an entity and raises onCountChange as they change.
 * Awake maps each counter's lowercased name to its array index, so IncreaseCount finds a counter
 * by name in any letter case. A null or empty name applies the change to every counter instead.
 * Changes are applied one unit at a time, and the event fires after each unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityNumberCounter : GameEntity 
{
    public EntityNumberCounterEntry[] counters;

    Dictionary<string, int> counterDict;

    protected override void Awake()
    {
        base.Awake();
        counterDict = new Dictionary<string, int>();
        for (int i = 0; i < counters.Length; i++)
        {
            // Names must be unique when case is ignored, because Dictionary.Add throws on a
            // repeated key.
            counterDict.Add(counters[i].name.ToLower(), i);
        }
    }

    public void IncreaseCount (string name, int amount)
    {
        if (!on || !this.enabled || !this.gameObject.activeInHierarchy)
        {
            return;
        }

        if (amount == 0)
        {
            return;
        }
        
        // The sign is kept as a flag so that the loops can step by the magnitude. For an amount of
        // -3, decrement is true and each target counter is stepped down three times.
        bool decrement = (amount < 0);

        amount = Mathf.Abs(amount); // nbd - just make the value positive. Easier to combine that way.

        if (string.IsNullOrEmpty(name))
        {
            foreach (EntityNumberCounterEntry c in counters)
            {
                for (int j = 0; j < amount; j++)
                {
                    if (decrement)
                    {
                        c.count--;
                    }
                    else
                    {
                        c.count++;
                    }
                    // Listeners get one event per unit step, with the counter's name and new
                    // value, so an amount of 3 gives three events per counter.
                    if (onCountChange != null)
                    {
                        onCountChange(this, new EntityEventArgs(this, EFEvent.Other, null, c.name, c.count));
                    }
                }       
            }
        }
        else if (counterDict.ContainsKey(name.ToLower()))
        {
            EntityNumberCounterEntry c = counters[counterDict[name.ToLower()]];        
            for (int i = 0; i < amount; i++)
            {
                if (decrement)
                {
                    c.count--;
                }
                else
                {
                    c.count++;
                }
                if (onCountChange != null)
                {
                    onCountChange(this, new EntityEventArgs(this, EFEvent.Other, null, c.name, c.count));
                }
            }
        }
    }
    public event EntityEvent onCountChange;
    [System.Serializable]
    public class EntityNumberCounterEntry
    {
        public string name;
        public int count;

        public static EntityNumberCounterEntry operator ++ (EntityNumberCounterEntry c)
        {
            c.count++; 
            return c;
        }

        public static EntityNumberCounterEntry operator -- (EntityNumberCounterEntry c)
        {
            c.count--;
            return c;
        }
    }

}
