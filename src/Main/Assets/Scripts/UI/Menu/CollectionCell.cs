/*
 * Shows one insect in a collection grid as a thumbnail loaded by its id. Only captured insects
 * respond to taps, passing the cell to the callback given in UpdateDisplay, while uncaptured ones
 * are drawn black and ignore taps.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CollectionCell : MonoBehaviour
{
    [SerializeField]
    private Text levelTxt;
    [SerializeField]
    private Image thumbnailImage;
    [System.NonSerialized]
    public EnemyData enemyData;

    private System.Action<CollectionCell> _onBtnTap;

    public Sprite GetInsectThumbnail()
    {
        return thumbnailImage.sprite;
    }

    private void OnButtonTapped()
    {
        if (_onBtnTap != null)
        {
            _onBtnTap(this);
        }
    }

    public void UpdateDisplay(EnemyData enemyDat, System.Action<CollectionCell> onBtnTap)
    {
        // Removing the listeners first keeps a reused cell from collecting one more OnButtonTapped
        // handler on each update.
        GetComponent<Button>().onClick.RemoveAllListeners();

        GetComponent<Button>().onClick.AddListener(OnButtonTapped);

        // Data.
        enemyData = enemyDat;

        // Thumbnail.
        thumbnailImage.sprite = Resources.Load<Sprite>("Museum/" + enemyDat.id);

        // Ignore tapped event if this enemy hasn't been captured
        if (!PlayerData.Instance.HasCapturedInsect( enemyDat.id ))
        {
            // A null callback makes OnButtonTapped do nothing, so the button stays clickable but
            // has no effect.
            _onBtnTap = null;
            thumbnailImage.color = Color.black;
        }
        else
        {
            _onBtnTap = onBtnTap;
            thumbnailImage.color = Color.white;
        }
    }
}
