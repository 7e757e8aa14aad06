/*
 * Keeps the enemy data and loads its photo from Resources at real_insect_images/<id>_real into the
 * raw image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionImageView : MonoBehaviour
{
    [SerializeField]
    private RawImage insectImage;

    [System.NonSerialized]
    public EnemyData enemyData;

    public void UpdateDisplay(EnemyData enemyData)
    {
        this.enemyData = enemyData;

        insectImage.texture = Resources.Load<Texture2D>("real_insect_images/" + enemyData.id + "_real");
    }
}
