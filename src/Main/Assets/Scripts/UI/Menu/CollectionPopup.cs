/*
 * Runs the insect collection popup, which has three panels (list, detail and image) with one shown
 * at a time. On its first open it builds one grid of cells per insect type from the unit database,
 * and later opens only refresh the existing cells. Tapping a cell fills the detail and image views
 * with that enemy and switches to the detail panel. The firstLoad and backToDetail flags decide
 * which sound a panel switch plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionPopup : NavigationPage
{
    [SerializeField]
    private GameObject listView;
    [SerializeField]
    private GameObject detailView;
    [SerializeField]
    private GameObject imageView;

    [SerializeField]
    [Header("List View")]
    private Text[] groupTitleTexts;
    [SerializeField]
    private GridLayoutGroup[] groupGrids;

    [SerializeField]
    private GameObject cellPrefab;

    [SerializeField]
    [Header("other View")]
    private CollectionDetailView _detailView;
    [SerializeField]
    private CollectionImageView _imageView;

    /// <summary>
    /// True until the first ShowListView call; it decides whether NavigateToSelf builds the cells
    /// and keeps the list silent on the first open.
    /// </summary>
    private bool firstLoad;
    /// <summary>
    /// Set by ShowImageView so that going back to the detail view plays the back sound; only
    /// ShowListView clears it.
    /// </summary>
    private bool backToDetail;

    protected override void Awake()
    {
        base.Awake();
        firstLoad = true;
    }

    protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPopupPage(gameObject);
        if (firstLoad)
        {
            // The grid index doubles as the InsectType value, so groupGrids[0] holds type 0
            // enemies, groupGrids[1] holds type 1, and so on.
            for (int a = 0; a < groupGrids.Length; a++)
            {
                EnemyData[] datas = UnitSettingsDatabase.instance.GetEnemies((InsectType)a);
                for (int i = 0; i < datas.Length; i++)
                {
                    AddCell(datas[i], groupGrids[a]);
                }
            }
        }
        else
        {
            for (int a = 0; a < groupGrids.Length; a++)
            {
                // Each cell is shown again with its own stored enemy data, which refreshes it
                // without rebuilding the grid.
                for (int i = 0; i < groupGrids[a].transform.childCount; i++)
                {
                    CollectionCell cell = groupGrids[a].transform.GetChild(i).GetComponent<CollectionCell>();
                    cell.UpdateDisplay(cell.enemyData, OnListCellTap);
                }
            }
        }

        ShowListView();
    }

    private void AddCell(EnemyData enemyDat, GridLayoutGroup grid)
    {
        GameObject cell = GameObject.Instantiate(cellPrefab, grid.transform);
        // Each clone is activated explicitly, so it shows whatever the prefab's active state is.
        cell.SetActive(true);
        CollectionCell collectionCell = cell.GetComponent<CollectionCell>();
        collectionCell.UpdateDisplay(enemyDat, OnListCellTap);
    }

    private void OnListCellTap(CollectionCell cell)
    {
        // The detail panel is switched to before it is filled. The image view is filled too, so
        // the photo is ready if the user opens it.
        ShowDetailView();
        _detailView.UpdateDisplay(cell.enemyData, cell.GetInsectThumbnail());
        _imageView.UpdateDisplay(cell.enemyData);

        if (GameObject.FindObjectOfType<UISound>() != null)
        {
            GameObject.FindObjectOfType<UISound>().PlaySound(UISFX.ButtonPress);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    public void CloseCollectionPopup()
    {
        if (GameObject.FindObjectOfType<UISound>() != null)
        {
            GameObject.FindObjectOfType<UISound>().PlaySound(UISFX.BackButtonPress);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }

        gameObject.SetActive(false);
    }

    public void ShowListView()
    {
        listView.SetActive(true);
        detailView.SetActive(false);
        imageView.SetActive(false);

        if (GameObject.FindObjectOfType<UISound>() != null)
        {
            // On the first open the list appears with no sound, and every later call plays the
            // back sound.
            if (!firstLoad)
            {
                GameObject.FindObjectOfType<UISound>().PlaySound(UISFX.BackButtonPress);
            }
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }

        firstLoad = false;
        backToDetail = false;
    }

    public void ShowDetailView()
    {
        listView.SetActive(false);
        detailView.SetActive(true);
        imageView.SetActive(false);

        if (GameObject.FindObjectOfType<UISound>() != null)
        {
            // backToDetail is only true after ShowImageView, so coming back from the image plays
            // the back sound and coming from the list plays the screen change sound.
            if (backToDetail)
            {
                GameObject.FindObjectOfType<UISound>().PlaySound(UISFX.BackButtonPress);
            }
            else
            {
                GameObject.FindObjectOfType<UISound>().PlaySound(UISFX.ScreenChange);
            }
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    public void ShowImageView()
    {
        listView.SetActive(false);
        detailView.SetActive(false);
        imageView.SetActive(true);

        if (GameObject.FindObjectOfType<UISound>() != null)
        {
            GameObject.FindObjectOfType<UISound>().PlaySound(UISFX.ScreenChange);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }

        backToDetail = true;
    }
}
