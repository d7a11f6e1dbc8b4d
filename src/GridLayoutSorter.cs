using UnityEngine;

/// <summary>
/// Lays its children out in a grid of fixed-size cells: left to right in sibling order, a new row
/// below every GetNumberOfItemsOnRow children. Children are anchored at the top left.
/// </summary>
public class GridLayoutSorter : MonoBehaviour
{
    [SerializeField]
    private int numberOfItemsOnRow = 4;
    [SerializeField]
    private Vector2 cellSize = new Vector2(200f, 300f);
    [SerializeField]
    private Vector2 spacing = new Vector2(20f, 20f);

    public int GetNumberOfItemsOnRow
    {
        get
        {
            return numberOfItemsOnRow;
        }
    }

    private void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            RectTransform child = transform.GetChild(i) as RectTransform;
            if (child == null)
            {
                continue;
            }

            int column = i % numberOfItemsOnRow;
            int row = i / numberOfItemsOnRow;
            child.sizeDelta = cellSize;
            child.anchoredPosition = new Vector2(
                column * (cellSize.x + spacing.x) + cellSize.x * child.pivot.x,
                -row * (cellSize.y + spacing.y) - cellSize.y * (1f - child.pivot.y));
        }
    }
}
