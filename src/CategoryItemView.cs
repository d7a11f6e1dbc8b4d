using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home menu's list of categories: a button and a completion badge per category, in ListIndex
/// order. A button opens its category in the collection book.
/// </summary>
public class CategoryItemView : MonoBehaviour
{
    [SerializeField]
    private MenuView menuView;
    /// <summary>
    /// One per category, in ListIndex order; a button left without a category is hidden.
    /// </summary>
    [SerializeField]
    private Button[] categoryButtons;
    /// <summary>
    /// The badge shown on each button once its category is marked completed, in the same order.
    /// </summary>
    [SerializeField]
    private Image[] completionBadges;
    [SerializeField]
    private float badgeScaleTime = 0.35f;

    private CollectibleCategory[] categories = new CollectibleCategory[0];
    /// <summary>
    /// Completed categories whose badge waits until MenuView's badge sequence marks them.
    /// </summary>
    private List<CollectibleCategory> waitingCategories = new List<CollectibleCategory>();

    private void Awake()
    {
        for (int i = 0; i < categoryButtons.Length; i++)
        {
            int index = i;
            categoryButtons[i].onClick.AddListener(() => OnCategoryButtonClicked(index));
        }
    }

    /// <summary>
    /// Badges of categories marked completed show now, popping in unless instant. Those in
    /// completedUnmarked stay hidden and pop in when the badge sequence marks them.
    /// </summary>
    public void Initialize(bool instant, List<CollectibleCategory> completedUnmarked)
    {
        categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/").OrderBy(x => x.ListIndex).ToArray();
        waitingCategories.Clear();

        for (int i = 0; i < categoryButtons.Length; i++)
        {
            bool hasCategory = i < categories.Length;
            categoryButtons[i].gameObject.SetActive(hasCategory);

            Image badge = completionBadges[i];
            badge.transform.DOKill();
            badge.gameObject.SetActive(false);

            if (!hasCategory)
            {
                continue;
            }

            badge.sprite = categories[i].CompletionBadge;
            if (completedUnmarked.Contains(categories[i]))
            {
                waitingCategories.Add(categories[i]);
            }
            else if (categories[i].IsMarkedCompleted)
            {
                ShowBadge(i, instant);
            }
        }
    }

    public void DisableButtons()
    {
        SetButtonsInteractable(false);
    }

    public void EnableButtons()
    {
        SetButtonsInteractable(true);
    }

    private void Update()
    {
        for (int i = waitingCategories.Count - 1; i >= 0; i--)
        {
            if (waitingCategories[i].IsMarkedCompleted)
            {
                ShowBadge(Array.IndexOf(categories, waitingCategories[i]), false);
                waitingCategories.RemoveAt(i);
            }
        }
    }

    private void ShowBadge(int index, bool instant)
    {
        Transform badge = completionBadges[index].transform;
        badge.gameObject.SetActive(true);

        if (instant)
        {
            badge.localScale = Vector3.one;
            return;
        }

        badge.localScale = Vector3.zero;
        badge.DOScale(Vector3.one, badgeScaleTime).SetEase(Ease.OutCubic);
    }

    private void SetButtonsInteractable(bool interactable)
    {
        foreach (Button button in categoryButtons)
        {
            button.interactable = interactable;
        }
    }

    /// <summary>
    /// The collection book lists the categories in the same order, so the button's index is the
    /// category's page there.
    /// </summary>
    private void OnCategoryButtonClicked(int index)
    {
        menuView.NavigateToCategoryByIndex(index, false);
        menuView.SwitchToCollectionsMenu();
    }
}
