using UnityEngine;

public class SkillShell : Skill
{
    //used for Neo's Fishing Scoop Skill (called Strong Scoop), can also be used for the bee
    public string damageTypeToReduce;

    //Use if you want to add additional damage types for the shell, like fish eggs
    public string[] AdditionalTypesToReduce;

    //if false the shell will reduce the damage received by a value equal to reduceValue, else it will be reduced to a percentage
    public bool reduceToPercentage;
    public float reduceValue;

    //if false the shell will reduce ANY damage, regardless of its type in damageTypeToReduce.
    public bool reduceAllDamageTypes;


    //used for Neo's Scoop Skill (called Super Scoop)
    public bool TakeNoDamageAtAll;
    //arbitrary value the returned damage will have
    public float returnDamagePower;

    //used to return the Percentage of the received damage back instead of a fixed amount
    public bool usePowerPercentageOfDamageReceived;


    public GameObject shellMesh;

    //event to return the new damage the tank will take to the UI
    public event EntityEvent OnDamagedReduced;



    bool first_enable_ignore = true;

    void OnEnable()
    {
        if (shellMesh != null)
        {
            shellMesh.gameObject.SetActive(true);
       
            // Hides tanks behind walls while using mod skill
            if (_tank != null)
            {
                _tank.cameraDolley.ForceTankToHideForSeconds(_skillDat.duration);
            }

            if (first_enable_ignore == false)
            {
                if (skillSound != null)
                {
                    skillSound.PlaySound(SkillSFX.Shell);
                }
                else
                {
                    Debug.LogError("skillSound not assigned.\n");
                }
            }

            first_enable_ignore = false;
        }

    }

    void OnDisable()
    {
        if (shellMesh != null)
        {
            shellMesh.gameObject.SetActive(false);

            if (_tank != null)
            {
                _tank.cameraDolley.ForceTankToHideForSeconds(0f);
            }
        }
    }
    public override float Tank_OnDamage(GameEntity sourceEntity, string sourceSkillID, float damageAmount)
    {
        if (!enabled)
            return 0;

        if (sourceSkillID.Contains(damageTypeToReduce) || reduceAllDamageTypes)
        {
            if (sourceEntity != null) // a shot whose shooter is gone has no one to hit back
            DoDamage(sourceEntity.gameObject, sourceEntity.transform.position, damageAmount);

            if (TakeNoDamageAtAll)
            {
                if (OnDamagedReduced != null)
                OnDamagedReduced(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, -damageAmount));
                return -1e8f;
            }

            if (reduceToPercentage)
            {
                var newDmg = damageAmount * reduceValue;
                var damageChange = newDmg - damageAmount;
                if (OnDamagedReduced != null) // nothing listens in the game
                OnDamagedReduced(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, damageChange));

                return newDmg - damageAmount;
            }
            else
            {
                var newDmg = damageAmount - reduceValue;
                var damageChange = newDmg - damageAmount;
                if (OnDamagedReduced != null)
                OnDamagedReduced(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, damageChange));
                return (newDmg) - damageAmount;
            }


        }
        else if (AdditionalTypesToReduce.Length > 0)
        {
            for (int i = 0; i < AdditionalTypesToReduce.Length; i++)
            {
                if (sourceSkillID.Contains(AdditionalTypesToReduce[i]))
                {
                    if (sourceEntity != null)
                    DoDamage(sourceEntity.gameObject, sourceEntity.transform.position, damageAmount);

                    if (reduceToPercentage)
                    {
                        var newDmg = damageAmount * reduceValue;
                        var damageChange = newDmg - damageAmount;
                        if (OnDamagedReduced != null)
                        OnDamagedReduced(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, damageChange));

                        return newDmg - damageAmount;
                    }
                    else
                    {
                        var newDmg = damageAmount - reduceValue;
                        var damageChange = newDmg - damageAmount;
                        if (OnDamagedReduced != null)
                        OnDamagedReduced(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, damageChange));
                        return newDmg - damageAmount;
                    }
                }
            }
        }

        return 0;
    }

    private void DoDamage(GameObject hitObj, Vector3 atWorldPos, float _damageAmount)
    {


        var targettable = hitObj.GetComponent<ITargettable>();
        if (targettable != null)
        {
            if (usePowerPercentageOfDamageReceived)
            {
                var percentage = returnDamagePower / 100.0f;
                var newDamage = _damageAmount * percentage;
                _tank.SendDamage(targettable, _skillDat.id, newDamage);
            }
            else
            {
                if (returnDamagePower != 0)
                {
                    _tank.SendDamage(targettable, _skillDat.id, returnDamagePower);
                }
            }
        }
    }
}
