using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One category's cards in a row: a clone of the item template per card, group after group of the
/// category's content fitters, left to right.
/// </summary>
public class CategoryView : MonoBehaviour
{
    [SerializeField]
    private CollectibleCategory category;
    /// <summary>
    /// An inactive card under this object, anchored at its left edge; every card is a clone of it at
    /// its size and height.
    /// </summary>
    [SerializeField]
    private CollectibleItemView2D itemTemplate;
    [SerializeField]
    private float spacing = 40f;
    /// <summary>
    /// Space before the first card and after the last one.
    /// </summary>
    [SerializeField]
    private float padding = 0f;

    private List<CollectibleItemView2D> itemViews = new List<CollectibleItemView2D>();

    public CollectibleCategory Category
    {
        get
        {
            return category;
        }
        set
        {
            category = value;
        }
    }

    public List<CollectibleItemView2D> ItemViews
    {
        get
        {
            return itemViews;
        }
    }

    /// <summary>
    /// The width of the row, padding included. This object's width is set to it.
    /// </summary>
    public float TargetWidth { get; private set; }

    /// <summary>
    /// A category set in the scene builds its collection book page by itself; CarousselView builds
    /// its clone before this runs.
    /// </summary>
    private void Start()
    {
        if (category != null && itemViews.Count == 0)
        {
            InitializeCategoryView(ECollectionLayout.CollectionBook);
        }
    }

    /// <summary>
    /// Builds the cards anew. The collection book and the AR card timeline lay them out alike, so
    /// the layout does not change the row.
    /// </summary>
    public void InitializeCategoryView(ECollectionLayout layout)
    {
        foreach (CollectibleItemView2D itemView in itemViews)
        {
            Destroy(itemView.gameObject);
        }
        itemViews.Clear();

        RectTransform templateRect = itemTemplate.GetComponent<RectTransform>();
        float itemWidth = templateRect.sizeDelta.x;
        float x = padding;

        foreach (CategoryContentFitter fitter in category.categoryContentFitter)
        {
            foreach (CategoryContentData data in fitter.CategoryContentData)
            {
                CollectibleItemView2D itemView = Instantiate(itemTemplate, itemTemplate.transform.parent);
                itemView.gameObject.SetActive(true);
                itemView.name = data.CollectibleItem.name;
                itemView.Item = data.CollectibleItem;

                RectTransform itemRect = itemView.GetComponent<RectTransform>();
                itemRect.anchoredPosition = new Vector2(x + itemWidth * templateRect.pivot.x, templateRect.anchoredPosition.y);
                x += itemWidth + spacing;

                itemViews.Add(itemView);
            }
        }

        TargetWidth = itemViews.Count > 0 ? x - spacing + padding : 2f * padding;

        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(TargetWidth, rect.sizeDelta.y);
    }
}
