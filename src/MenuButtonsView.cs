using System.Collections;
using System.Linq;
using CYTELIX.SceneTransitions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The collection book's buttons and info for the category in view: previous and next category,
/// and entering the category's world.
/// </summary>
public class MenuButtonsView : MonoBehaviour
{
    [SerializeField]
    private MenuView menuView;
    /// <summary>
    /// The collection book's horizontal scroll, one page per category in ListIndex order.
    /// </summary>
    [SerializeField]
    private ScrollRect categoryScrollRect;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Button previousButton;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Button enterButton;
    /// <summary>
    /// Shows the category's unlocked and total cards, as "3/12".
    /// </summary>
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private float fadeTime = 0.25f;

    private CollectibleCategory[] categories;

    private CollectibleCategory[] Categories
    {
        get
        {
            if (categories == null)
            {
                categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/").OrderBy(x => x.ListIndex).ToArray();
            }
            return categories;
        }
    }

    private void Awake()
    {
        previousButton.onClick.AddListener(OnPreviousButtonClicked);
        nextButton.onClick.AddListener(OnNextButtonClicked);
        enterButton.onClick.AddListener(OnEnterButtonClicked);
    }

    private void Start()
    {
        ResetInfo();
    }

    /// <summary>
    /// The category whose page is nearest the scroll's normalized position: 0 is the first in
    /// ListIndex order and 1 the last.
    /// </summary>
    public CollectibleCategory GetCurrentCategory()
    {
        return Categories[GetCurrentIndex()];
    }

    public void ResetInfo()
    {
        StopAllCoroutines();

        int index = GetCurrentIndex();
        CollectibleCategory category = Categories[index];

        progressText.text = category.Collectibles.Count(item => item.IsUnlocked) + "/" + category.Collectibles.Count;
        previousButton.gameObject.SetActive(index > 0);
        nextButton.gameObject.SetActive(index < Categories.Length - 1);

        canvasGroup.DOKill();
        canvasGroup.blocksRaycasts = true;
        canvasGroup.DOFade(1f, fadeTime);
    }

    /// <summary>
    /// Hides the buttons and info while the category scroll moves (MenuView's tween calls this when
    /// it starts); once the scroll stops, ResetInfo and the background show the category it stopped
    /// at.
    /// </summary>
    public void Hide()
    {
        canvasGroup.DOKill();
        canvasGroup.blocksRaycasts = false;
        canvasGroup.DOFade(0f, fadeTime);

        StopAllCoroutines();
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ResetInfoWhenScrollStops());
        }
    }

    private IEnumerator ResetInfoWhenScrollStops()
    {
        float lastPosition = categoryScrollRect.horizontalNormalizedPosition;
        yield return null;

        while (!Mathf.Approximately(categoryScrollRect.horizontalNormalizedPosition, lastPosition))
        {
            lastPosition = categoryScrollRect.horizontalNormalizedPosition;
            yield return null;
        }

        ResetInfo();

        BackgroundVFX backgroundVFX = FindObjectOfType<BackgroundVFX>();
        if (backgroundVFX)
        {
            backgroundVFX.SetNewVFX(GetCurrentCategory());
        }
    }

    private int GetCurrentIndex()
    {
        int index = Mathf.RoundToInt(categoryScrollRect.horizontalNormalizedPosition * (Categories.Length - 1));
        return Mathf.Clamp(index, 0, Categories.Length - 1);
    }

    /// <summary>
    /// As in the world menus, a category opens at its first unlocked AR card (null without one).
    /// </summary>
    private CollectibleItem GetFirstUnlockedARCard(CollectibleCategory category)
    {
        return category.Collectibles.FirstOrDefault(item => item.IsUnlocked && item.GetIsARCard);
    }

    private void OnPreviousButtonClicked()
    {
        menuView.NavigateToCategoryByIndex(Mathf.Max(GetCurrentIndex() - 1, 0), true);
    }

    private void OnNextButtonClicked()
    {
        menuView.NavigateToCategoryByIndex(Mathf.Min(GetCurrentIndex() + 1, Categories.Length - 1), true);
    }

    private void OnEnterButtonClicked()
    {
        CollectibleCategory category = GetCurrentCategory();

        SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload
        {
            TargetSceneType = SceneType.GameScene2D,
            CustomSceneName = category.SceneName,
            Category = category,
            Item = GetFirstUnlockedARCard(category),
            CollectionLayout = menuView.GetActiveLayout()
        });
    }
}
