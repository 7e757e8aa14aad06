using UnityEngine;
using UnityEngine.UI;

public class ScrollableList : MonoBehaviour
{

    public GameObject itemPrefab;
    // number of items displayed
    public int itemCount = 10;
    // number of columns
    public int columnCount = 1;

    // Use this for initialization
    void Start()
    {
        // item dimensions
        RectTransform itemTransform = itemPrefab.GetComponent<RectTransform>();

        // scrollable area dimensions
        RectTransform containerTransform = gameObject.GetComponent<RectTransform>();

        // item width is scroll area width divided by columns
        float columnWidth = containerTransform.rect.width / columnCount;

        // use the original width to height ratio
        float ratio = columnWidth / itemTransform.rect.width;
        float itemHeight = itemTransform.rect.height * ratio;

        // rows is count divided by columns, rounded up
        int rowCount = itemCount / columnCount;
        if (itemCount % columnCount > 0)
            rowCount++;

        // scroll height is rows * element height
        float scrollHeight = itemHeight * rowCount;

        // update scroll area, keeping the left and right borders
        containerTransform.offsetMin = new Vector2(containerTransform.offsetMin.x, -scrollHeight / 2);
        containerTransform.offsetMax = new Vector2(containerTransform.offsetMax.x, scrollHeight / 2);

        // start at first row
        int currentRow = 0;
        // create items 
        for (int i = 0; i < itemCount; i++)
        {
            if (i % columnCount == 0)
                currentRow++;

            GameObject newItem = Instantiate<GameObject>(itemPrefab);
            newItem.name = gameObject.name + " item at (" + i + "," + currentRow + ")";

            // add to scrollable area
            newItem.transform.parent = gameObject.transform;

            RectTransform rectTransform = newItem.GetComponent<RectTransform>();

            // calculate position for this element
            float x = -containerTransform.rect.width / 2 + columnWidth * (i % columnCount);
            float y = containerTransform.rect.height / 2 - itemHeight * currentRow;

            // update element size and position
            rectTransform.offsetMin = new Vector2(x, y);
            x = rectTransform.offsetMin.x + columnWidth;
            y = rectTransform.offsetMin.y + itemHeight;
            rectTransform.offsetMax = new Vector2(x, y);
        }
    }
}
