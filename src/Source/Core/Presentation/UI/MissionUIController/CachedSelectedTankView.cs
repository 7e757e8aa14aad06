/*
 * Shows the player's tank icon, loading "tank_icons/" plus the config name only when that name
 * changes; a missing PlayerData clears the cache so the icon reloads afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class CachedSelectedTankView : MonoBehaviour
{
    [SerializeField]
    Image image;

    string _lastseen = null;

    void Update()
    {
        if (PlayerData.Instance == null)
        {
            _lastseen = null;
        }
        // most of the time, will not change, so minimize setting images
        else
        {
            string config = PlayerData.Instance.TankConfig;
            if (config != _lastseen)
            {
                image.sprite = Resources.Load<Sprite>("tank_icons/" + config);
                _lastseen = config;
            }
        }



    }  
}
