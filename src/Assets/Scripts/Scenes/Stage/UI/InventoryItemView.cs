/*
 * Shows a consumable count, blacking out the icon and clearing the label when the count is zero or
 * below.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemView : MonoBehaviour
{
    public EntityConsumableType consumableType; // set this via inspector.

    public Image image;
    public Text label;

    public void UpdateDisplay(int count) {
        if (count <= 0)
        {
            image.color = Color.black;
            label.text = string.Empty;
        }
        else
        {
            label.text = count.ToString();
            image.color = Color.white;
        }
    }
}
