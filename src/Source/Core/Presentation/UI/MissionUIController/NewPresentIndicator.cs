using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Indicator for new presents in the inbox based on how many we have seen
/// </summary>
public class NewPresentIndicator : MonoBehaviour
{
    [SerializeField]
    GameObject indicatorObj;
    [SerializeField]
    Text presentCountText;
    static int presentCount = -1;

    // Use this for initialization
    void Start()
    {
        int cachedPresentCount = PlayerData.Instance.GetInbox().Count;
        indicatorObj.SetActive(presentCount < cachedPresentCount && cachedPresentCount > 0);
        presentCount = cachedPresentCount;
        presentCountText.text = presentCount.ToString();
    }
    // Update is called once per frame
    void Update()
    {
        int cachedPresentCount = PlayerData.Instance.GetInbox().Count;
        if (presentCount != cachedPresentCount)
        {
            indicatorObj.SetActive(presentCount < cachedPresentCount && cachedPresentCount > 0);
            presentCount = cachedPresentCount;
            
            presentCountText.text = presentCount.ToString();
        }
    }

    public void OnPresentBoxClicked()
    {
        indicatorObj.SetActive(false);
    }
}
