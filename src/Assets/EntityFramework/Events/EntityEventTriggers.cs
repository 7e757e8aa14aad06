/*
 * Acts as a static hub for entity events: BroadcastEntityEvent routes each event to the static
 * event matching its eventType, and listeners call ApplyEventFilters to decide whether to react.
 * Filters are a flat array in which AND_GROUP_START, OR_GROUP_START and GROUP_END markers nest
 * groups. ApplyFiltersToGroup walks that array recursively, and SkipToEndOfGroup jumps past the
 * rest of a group once its result is settled. EventFilterMethodsToLogicString renders the same
 * array as text.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System;
using System.Linq;

[Serializable]
public class ExecutingAction
{
    //NOTE: do not make UnityEngine.Object references at this level, this gets wrapped in the (de)serialization stuff
    public float timeRemaining;
    public int actionIx;
    /// <summary>
    /// Not serialized, so only the delay and action index survive a serialization round-trip, not
    /// the event data.
    /// </summary>
    [NonSerialized] public EntityEventArgs args;
    public ExecutingAction(float delay, int actionIx, EntityEventArgs args) {
        this.timeRemaining = delay;
        this.args = args;
        this.actionIx = actionIx;
    }
}



public class EntityEvents : MonoBehaviour
{

    public static event EntityEvent OnSkillUsed;
	public static event EntityEvent OnDesignTimeEntityAwake;
	public static event EntityEvent OnRuntimeEntityInstantiated;
    public static event EntityEvent OnEntityDestroyed;
    public static event EntityEvent OnEntityWillDestroy;
    public static event EntityEvent OnCaptureInsect;
	public static event EntityEvent OnDamage;
    public static event EntityEvent OnDamageReducedTo;
    public static event EntityEvent OnDamageAmplifiedTo;
    public static event EntityEvent OnDamageReflected;

    /// <summary>
    /// Event types without a case are dropped silently. The null checks skip events with no
    /// subscribers, since invoking a null delegate would throw.
    /// </summary>
    public static void BroadcastEntityEvent(GameEntity sender, EntityEventArgs data) {
        switch(data.eventType)
        {
            case EFEvent.OnSkillUsed: if (OnSkillUsed != null) OnSkillUsed.Invoke(sender, data);  break;
            case EFEvent.OnDesignTimeEntityAwake: if (OnDesignTimeEntityAwake != null) OnDesignTimeEntityAwake.Invoke(sender, data); break;
            case EFEvent.OnRuntimeEntityInstantiated: if (OnRuntimeEntityInstantiated != null) OnRuntimeEntityInstantiated.Invoke(sender, data); break;
            case EFEvent.OnEntityDestroyed: if (OnEntityDestroyed != null) OnEntityDestroyed.Invoke(sender, data); break;
            case EFEvent.OnEntityWillDestroy: if (OnEntityWillDestroy != null) OnEntityWillDestroy.Invoke(sender, data); break;
            case EFEvent.OnCaptureInsect: if (OnCaptureInsect != null) OnCaptureInsect.Invoke(sender, data); break;
            case EFEvent.OnDamage: if (OnDamage != null) OnDamage.Invoke(sender, data); break;
            case EFEvent.OnDamageReducedTo: if (OnDamageReducedTo != null) OnDamageReducedTo.Invoke(sender, data); break;
            case EFEvent.OnDamageAmplifiedTo: if (OnDamageAmplifiedTo != null) OnDamageAmplifiedTo.Invoke(sender, data); break;
            case EFEvent.OnDamageReflected: if (OnDamageReflected != null) OnDamageReflected.Invoke(sender, data); break;
        }
    }

	/// <summary>
	/// Static events outlive any component instance, so subscribers stay attached until removed;
	/// this clears all of them at once.
	/// </summary>
	public static void ResetListenerCache() {
        OnSkillUsed = null;
		OnDesignTimeEntityAwake = null;
		OnRuntimeEntityInstantiated = null;
        OnEntityDestroyed = null;
        OnEntityWillDestroy = null;
        OnCaptureInsect = null;
		OnDamage = null;
        OnDamageReducedTo = null;
        OnDamageAmplifiedTo = null;
        OnDamageReflected = null;
	}


    /// <summary>
    /// Requires at least one entry. Example: [A, B] without a leading group marker counts as an
    /// implicit AND group and becomes "(FN0.A AND FN1.B)". FN numbers count filter entries only,
    /// skipping group markers.
    /// </summary>
    public static string EventFilterMethodsToLogicString(EntityEventFilterType[] filterMethods) {
        StringBuilder s = new StringBuilder(filterMethods.Length*5);
        s.Append('(');


        int i = 0;
        int filterNumber = 0;
        Stack<EntityEventFilterType> groupStack = new Stack<EntityEventFilterType>(10);


        if (filterMethods[0] == EntityEventFilterType.OR_GROUP_START || filterMethods[0] == EntityEventFilterType.AND_GROUP_START) {
            i=1;
            groupStack.Push(filterMethods[0]);
        } else {
            groupStack.Push(EntityEventFilterType.AND_GROUP_START);
        }


        for (; i < filterMethods.Length; i++) {
            if (filterMethods[i] == EntityEventFilterType.GROUP_END) {
                s.Append(')');
                groupStack.Pop();

            } else {

                // A separator goes before every entry except the first in a group, using the
                // operator of the innermost open group on the stack.
                if (s.Length > 0 && s[s.Length-1] != '(')
                    s.Append(groupStack.Peek() == EntityEventFilterType.AND_GROUP_START ? " AND " : " OR ");

                if (filterMethods[i] == EntityEventFilterType.OR_GROUP_START || filterMethods[i] == EntityEventFilterType.AND_GROUP_START)  {
                    groupStack.Push(filterMethods[i]);
                    s.Append('(');
                } else {
                    s.Append("FN"+(filterNumber)+"."+filterMethods[i]); 
                    filterNumber++;
                }
            }
        }

        if (filterMethods[filterMethods.Length - 1] != EntityEventFilterType.GROUP_END) {
            s.Append(')');
        }

        return s.ToString();
    }


    ///Returns false if any of the filters are not met
    public static bool ApplyEventFilters(ref EntityEventArgs args, EntityEventFilterType[] filterMethods, string[] filterValues) {
        if (filterMethods == null || filterMethods.Length < 1) return true;

        bool returnValue;
        if (filterMethods[0] == EntityEventFilterType.OR_GROUP_START) {
            ApplyFiltersToGroup(OrOp, true, 0, ref args, out returnValue, filterMethods, filterValues);
        } else {
            // Without a leading group marker the whole array is an implicit AND group; starting at
            // -1 makes the loop begin at index 0.
            ApplyFiltersToGroup(AndOp, false, (filterMethods[0] == EntityEventFilterType.AND_GROUP_START ? 0 : -1), ref args, out returnValue, filterMethods, filterValues);
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the index of the GROUP_END closing the group that contains i, or the array length if
    /// it is never closed. When i is a nested group's GROUP_END, the scan starts after it and finds
    /// the enclosing one.
    /// </summary>
    private static int SkipToEndOfGroup(int i, EntityEventFilterType[] filterMethods) {
        int groupDepth = 1;
        while (true) {
            i++;
            if (i >= filterMethods.Length) return i;

            if (filterMethods[i] == EntityEventFilterType.GROUP_END) groupDepth--;
            else if (filterMethods[i] == EntityEventFilterType.AND_GROUP_START || filterMethods[i] == EntityEventFilterType.OR_GROUP_START) groupDepth++;

            if (groupDepth == 0) return i;
        }    
    }

    private static bool OrOp (bool a, bool b) {return a || b;}
    private static bool AndOp (bool a, bool b) {return a && b;}


    private static int ApplyFiltersToGroup(Func<bool,bool,bool> logicOp, bool earlyOutVal, int groupStartIx, ref EntityEventArgs args, out bool resultOut, EntityEventFilterType[] filterMethods, string[] filterValues) {
        // Starts at the operator's identity, false for OR and true for AND, so an empty group
        // yields that value.
        resultOut = !logicOp(true, false); // if true, OrOp, so set false and vice versa

        int i = groupStartIx + 1;
        while (i < filterMethods.Length && filterMethods[i] != EntityEventFilterType.GROUP_END ) {
            bool individualResult = false;
            if (filterMethods[i] == EntityEventFilterType.AND_GROUP_START) {
                // A nested group returns the index of its own GROUP_END, or the array length, and
                // the i++ below steps past it.
                i = ApplyFiltersToGroup(AndOp, false, i, ref args, out individualResult, filterMethods, filterValues);
            } else if (filterMethods[i] == EntityEventFilterType.OR_GROUP_START) {  
                i = ApplyFiltersToGroup(OrOp, true, i, ref args, out individualResult, filterMethods, filterValues);
            } else {
                // filterValues is indexed in parallel with filterMethods, so it needs a slot for
                // each group marker too.
                individualResult = EntityEventFilters.Filter(filterMethods[i], args, filterValues[i]);
            }
            resultOut = logicOp(individualResult, resultOut);

            // Once an OR group is true or an AND group is false, no later entry can change the
            // result. Example: an AND group of [pass, fail, C] jumps past C without evaluating it.
            if (resultOut == earlyOutVal) {
                i = SkipToEndOfGroup(i, filterMethods); // group doesnt need any more filters
            } else i++; 
        }

        return i;
    }
}
