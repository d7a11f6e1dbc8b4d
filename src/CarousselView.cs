/*
 * Builds a single horizontal card carousel at startup. It loads all collectible items from
 * Resources, keeps the AR cards in card-number order and wraps them in one generated category. It
 * then instantiates a clone of the category prefab for that category and hands the clone's item
 * views to the snap scroller. The prefab itself is destroyed and the menu hidden once the clone
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using System.Linq;
public class CarousselView : MonoBehaviour
{
    [SerializeField]
    private CategoryView categoryPrefab;
    [SerializeField]
    private ScrollRect horizontalScrollRect;
    [SerializeField]
    private GameObject menu;
    [SerializeField]
    private ARCardScrollSnap arCardScrollSnap;
    [SerializeField]
    private Texture2D[] eraTextures;
    private CategoryView[] eras;

    //used to dynamically place era images with appropriate card images
    List<CollectibleItem> ARItemContainer = new List<CollectibleItem>();
  

	void Start ()
    {
        //get all AR cards and sort in ascending num order 
        CollectibleItem[] cardArr = Resources.LoadAll<CollectibleItem>("Collectibles/Items/");
        List<CollectibleItem> cardList = cardArr.OrderBy(x => x.GetCardNumber).ToList();

        //add to container
        Era previousEra = Era.None;
        int currentArCount = 0;
        foreach (CollectibleItem item in cardList)
        {
			if (!item.GetIsARCard)
				continue;

			// The counter restarts on an era change and after reaching 3, so five cards of one era
			// in a row give counts 0, 1, 2, 3, then 0 again; every AR card is added either way.
			if (previousEra != item.GetEra || currentArCount >= 3)
            {
                previousEra = item.GetEra;
                currentArCount = 0;
            }
            else 
            {
                currentArCount += 1;
            }
            ARItemContainer.Add(item);
        }
        PrepareLayoutGeneration(ARItemContainer);
    }

    /// <summary>
    /// Indexes eraTextures by the era's numeric value, so the array order must follow the Era enum;
    /// Era.None adds nothing.
    /// </summary>
    private void AddEraCard(Era newEra)
    {
        if (newEra == Era.None) { return; }

        //check to make sure there is an image for the era
        if (eraTextures[(int)newEra] == null)
        {
            Debug.LogError("Entry does not exist in array, did you forget to set the era image?");
            return;
        }

        //create new img
        CollectibleItem eraImg = new CollectibleItem(true, true, eraTextures[(int)newEra]);
        ARItemContainer.Add(eraImg);
    }

    /// <summary>
    /// Clear out the current caroussel of items and replace with those defined in the itemList parameter
    /// </summary>
    private void PrepareLayoutGeneration(List<CollectibleItem> itemList)
    {
        CollectibleCategory category = GenerateCategory(itemList);
        // The clone is parented beside the prefab, so it takes the prefab's place in the layout.
        CategoryView newCategory = Instantiate(categoryPrefab, categoryPrefab.transform.parent);
        newCategory.name = "VirtualCategory";
        newCategory.gameObject.SetActive(true);
        newCategory.Category = category;
        newCategory.InitializeCategoryView(ECollectionLayout.Dinos);

        // The prefab is removed at once, after the clone has been made from it, so this method can
        // run only once per view.
        DestroyImmediate(categoryPrefab.gameObject);
        menu.SetActive(false);

        // The content is set before Initialize because the snapper reads the scroll rect's content
        // width when it measures velocity.
        horizontalScrollRect.content = newCategory.GetComponent<RectTransform>();
        arCardScrollSnap.Initialize(newCategory.ItemViews);
    }

    /// <summary>
    /// Each item is put in two places: the category's collectible list and a content-data entry of
    /// a single content fitter. Both keep the same order as itemList.
    /// </summary>
    private CollectibleCategory GenerateCategory(List<CollectibleItem> itemList)
    {
        CollectibleCategory category = new CollectibleCategory();
        category.Collectibles = new List<CollectibleItem>();
        category.categoryContentFitter = new CategoryContentFitter[1];

        //create a temp array for collectible data
        CategoryContentData[] tempArray = new CategoryContentData[itemList.Count];

        for (int i = 0; i < itemList.Count; i++)
        {
            category.Collectibles.Add(itemList[i]);

            tempArray[i] = new CategoryContentData();
            tempArray[i].CollectibleItem = itemList[i];
        }

        category.categoryContentFitter[0] = new CategoryContentFitter();
        category.categoryContentFitter[0].CategoryContentData = tempArray;

        return category;
    }
}
