/*
 * Holds a pointer prefab and the ordered event mission page objects.
 */
using UnityEngine;

public class EventMissionPages : MonoBehaviour 
{
    public GameObject curMissionPointerPrefab;
    public GameObject[] orderedPages;
}
