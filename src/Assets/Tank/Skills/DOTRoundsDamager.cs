/*
 * Deals damage over time to its parent object through ITargettable, crediting the entity whose
 * GUID Configure receives. OnEnable starts damageTimer, which every tickTime re-arms canDamage and
 * subtracts tickTime from destroyTime. Each Update that finds canDamage set deals one hit of
 * power, which clears the flag again, and the object is destroyed once destroyTime reaches zero.
 * Configure also picks a small, medium or large effect from the parent's insect size, and the next
 * damaging Update switches it on.
 */
using UnityEngine;
using System.Collections;

public class DOTRoundsDamager : MonoBehaviour
{

    [Tooltip("The damage done per tick")] public float power;
    [Tooltip("The wait time for the next tick")] public float tickTime;
    [Tooltip("Small FX")] public GameObject smallfx;
    [Tooltip("Medium FX")] public GameObject mediumfx;
    [Tooltip("Large FX")] public GameObject largefx;
    public float destroyTime;

    int bugsize = 0;

    GameEntity sender; //the entity who actually fired the projectile even though when viewed from onCollisionEnter it may be some other entity

    protected Collider thisCollider;
    protected string firedByGUID;
    protected string firedBySkill;
    protected bool canDamage;
    protected float nextDmgTick;

    protected bool effectGo = false;

    void Update()
    {
        // Destroy takes effect at the end of the frame and there is no return, so a due tick still
        // lands this frame; with tickTime 0.5 and destroyTime 2 the parent is hit at about 0, 0.5,
        // 1, 1.5 and 2 seconds.
        if(destroyTime <= 0)
        {
            Destroy(gameObject);
        }
        if (canDamage == true)
        {
            if(effectGo == true)
            {
                TurnOnFX(bugsize);
            }
            DamageOverTime();
        }
    }

    void OnEnable()
    {
        canDamage = true;
        StartCoroutine(damageTimer(tickTime));
    }

    public virtual void Configure(string firedByGUID, string firedBySkill, float power, float destroyTime)
    {
        this.firedByGUID = firedByGUID;
        this.firedBySkill = firedBySkill;
        this.power = power;
            canDamage = true;
        this.destroyTime = destroyTime;
        sender = GameEntity.EntityWithGUID(firedByGUID);

        // A parent is required here; it is both the object whose insect size selects the effect
        // and the object damaged on every tick.
        GameObject bugobj = transform.parent.gameObject;
        
        //we need to see what the bug is and determine how much damage it takes to kill it to determine the effect to play
        if(bugobj.GetComponent<AgentInsect>()!= null)
        {
            InsectSizes size = bugobj.GetComponent<AgentInsect>().InsectSize;

            // Swarmers get effect 0 (small), Normal 1 (medium), Large 2 (large), any other insect
            // size medium, and a parent without AgentInsect large.
            if(size == InsectSizes.Swarmer)
            {
                SetEffectSize(0);
            }
            else if(size == InsectSizes.Normal)
            {
                SetEffectSize(1);
            }
            else if(size == InsectSizes.Large)
            {
                SetEffectSize(2);
            }
            else
            {
                SetEffectSize(1);
            }
        }
        else
        {
            SetEffectSize(2);          
        }
        

    }

    void DoDamage(GameObject hitObj)
    {
        ITargettable target = hitObj.GetComponent<ITargettable>();
        if (target != null)
        {
            target.Damage(sender, firedBySkill, power);//Send our source entity because we are past the collision event where this came from
        }
        // Clearing the flag limits damage to one hit per tick, whether or not the parent was
        // targetable.
        canDamage = false;
    }

    void DamageOverTime()
    {

            DoDamage(transform.parent.gameObject);
    }

    void TurnOnFX(int size)
    {
        // Only sizes 0 to 2 activate an effect and clear effectGo; any other value leaves effectGo
        // set and shows nothing.
        if(size == 0)
        {
            smallfx.SetActive(true);
            effectGo = false;
        }
        if(size == 1)
        {
            mediumfx.SetActive(true);
            effectGo = false;
        }
        if(size == 2)
        {
            largefx.SetActive(true);
            effectGo = false;
        }
    }

    public void SetEffectSize(int size)
    {
       bugsize = size;
       effectGo = true;
    }

    public void ChangeDestroyTime(float time)
    {
        // The timer keeps subtracting tickTime from the new value, so the object lives roughly
        // this many more seconds, counted in whole ticks.
        destroyTime = time;
    }
    IEnumerator damageTimer(float time)
    {
        // The loop never ends on its own; it stops only when the object is destroyed or
        // deactivated.
        while (true)
        {                       
            yield return new WaitForSeconds(time);
            canDamage = true;
            destroyTime -= time;

        }
    }
}
