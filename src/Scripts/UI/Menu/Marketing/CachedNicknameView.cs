/*
 * Shows the player's nickname, read again each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CachedNicknameView : MonoBehaviour
{
    [SerializeField]
    Text txt;
    
    void OnEnable()
    {
        txt.text = PlayerData.Instance.NickName;
    }
}
