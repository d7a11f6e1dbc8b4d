/*
 * Drives a menu scene that shows one of several panels (intro, home, collection book, and an AR
 * card timeline) and moves between them with CanvasGroup fades or behind a full-screen
 * TransitionScreen overlay that blocks taps while containers are swapped. Start loads the
 * categories, hides every panel and starts the intro; Continue or a scene-change notification then
 * reveals the home or collection panel, and the button handlers flip between panels. The shared
 * `locked` flag stops overlapping fade-ins and scene switches until the running fade completes. On
 * entering home, categories that are completed but not yet marked get their badges shown one after
 * another, and once every item is unlocked a final badge plays once, remembered in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using CYTELIX.SceneTransitions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Vuforia;

/// <summary>
/// This class manages the menu panels. It handles transitions between them and also has some
/// methods that configure the <see cref="ARTransitionPayload"/> before a scene change (e.g.
/// <see cref="GoToScanner"/>). 
/// </summary>
public class MenuView : MonoBehaviour, ITransitionEventListener
{
	/// <summary>
	/// Seconds PlayVideoDelayed waits after starting the intro before it shows the continue text.
	/// </summary>
	[SerializeField]
	float videoStatupDelay = 0.1f;

    /// <summary>
    /// Static, so it keeps its value when this scene is loaded again in the same run: the intro
    /// animation and narration play only on the first load.
    /// </summary>
    private static bool introPlayedFirstTime = false;

    /// <summary>
    /// Filled in Start from Resources in load order, not sorted by ListIndex; CategoriesLength and
    /// the default-background lookups read it.
    /// </summary>
    private CollectibleCategory[] categories;
    [SerializeField]
	MenuButtonsView menuButtonsView;
    [SerializeField]
    ARCardScrollSnap arCardScrollSnap;
    
	[SerializeField]
    Animation introAnimation;
    [SerializeField]
    AudioClip introAudioClip;

    [SerializeField]
    GameObject IntroContainer;
    [SerializeField]
    GameObject HomeMenuContainer;
    [SerializeField]
    GameObject CollectionMenuContainer;
    [SerializeField]
    GameObject TimelineMenuContainer;

	[SerializeField]
	ScrollRect categoryScrollRect;
    [SerializeField]
    ScrollRect arCardScrollRect;

	[SerializeField]
	CanvasGroup termsGroup;
    [SerializeField]
    CanvasGroup canvas2DGroup;

	[SerializeField]
	GameObject continueText;

    /// <summary>
    /// Cached lazily from the first child of Content in ToggleARContainer and resized by
    /// TempFixWidth.
    /// </summary>
    RectTransform categoryRect;
    [SerializeField]
    Transform Content;
    CategoryView categoryView;
    [SerializeField]
    CategoryItemView CategoryItemViewContent;

    [SerializeField]
    GameObject ButtonContainerCanvas2D;
    [SerializeField]
    GameObject CollectorsInfoContainer;
    [SerializeField]
    GameObject NavigationContainer;
    /// <summary>
    /// Fetched in Start from the matching containers, which must each carry a CanvasGroup.
    /// </summary>
    CanvasGroup IntroCanvasGroup;
    CanvasGroup HomeMenuCanvasGroup;
    CanvasGroup CollectionMenuCanvasGroup;
    CanvasGroup TimelineMenuCanvasGroup;

    /// <summary>
    /// Labels written to the home and switch buttons by ToggleHomeMenuSprite and ToggleSprite.
    /// </summary>
    string homeViewString = "COL•LECCIÓ";
    string collectionViewString = "CROMOS";
    string timelineViewString = "CROMOS DE RA/RV";

    [SerializeField]
    Button homeButton;
    [SerializeField]
    Text homeButtonText;
    [SerializeField]
    Button switchButton;
    [SerializeField]
    Text switchButtonText;
    [SerializeField]
    Sprite HomeSpriteOn;
    [SerializeField]
    Sprite HomeSpriteOff;
    [SerializeField]
    Sprite ARSpriteOn;
    [SerializeField]
    Sprite ARSpriteOff;
    [SerializeField]
    Sprite CollectionsSpriteOn;
    [SerializeField]
    Sprite CollectionsSpriteOff;

    [SerializeField]
    AudioClip CompletionBadgeClip;
    [SerializeField]
    Sprite CompletionBadgeSprite;
    [SerializeField]
    Image CompletedPageContainer;
    [SerializeField]
    Image CompletedPageSprite;
    [SerializeField]
    Image CompletedBadgeSprite;
    [SerializeField]
    Text CompletedPageHeaderText;
    [SerializeField]
    Text CompletedPageAreaText;
    Narrator narrator;
    /// <summary>
    /// Set by ShowHomeMenu, ShowMenu and GoToScanner. The two Show methods clear it in their fade's
    /// OnComplete, so a second call during a 0.5 s fade-in returns early.
    /// </summary>
    bool locked;
    
    /// <summary>
    /// Full-screen overlay faded to opaque while containers are swapped; raycastTarget stays true
    /// while it is visible so taps cannot reach the panels underneath.
    /// </summary>
    [SerializeField]
    Image TransitionScreen;
    /// <summary>
    /// Dimming layer behind the category badge pop-ups; it also swallows input while the badge
    /// sequence runs.
    /// </summary>
    [SerializeField]
    Image BadgeBackdropScreen;

    /// <summary>
    /// Kept in PlayerPrefs as 1 or 0, so it survives restarts; a missing key reads as 0, meaning
    /// false.
    /// </summary>
    private bool HasPlayedFinalBadgeAnimation
    {
        get
        {
            return PlayerPrefs.GetInt("played_menu_badge_animation", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("played_menu_badge_animation", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Listed in the component's context menu in the Unity editor so the final badge animation can
    /// be replayed.
    /// </summary>
    [ContextMenu("Reset Badge Animation")]
    private void ContextMenuResetBadgeAnimation()
    {
        HasPlayedFinalBadgeAnimation = false;
    }

    /// <summary>
    /// Divisor that maps a category index to a normalized scroll position. With 5 categories it is
    /// 4, so index 2 gives 2/4 = 0.5 and the last index 4 gives 1.0.
    /// </summary>
    public int CategoriesLength
    {
        get
        {
            return categories.Length - 1;
        }
    }

	public MenuButtonsView MenuButtonsView
	{
		get
		{
			return menuButtonsView;
		}
	}

    /// <summary>
    /// Checks the containers in order, so a later active one overrides an earlier one: Timeline
    /// wins over CollectionBook, which wins over Home. Returns Home if none is active.
    /// </summary>
    public ECollectionLayout GetActiveLayout()
    {
        ECollectionLayout activeLayout = ECollectionLayout.Home;

        if (HomeMenuContainer.activeSelf)
        {
            activeLayout = ECollectionLayout.Home;
        }
        if (CollectionMenuContainer.activeSelf)
        {
            activeLayout = ECollectionLayout.CollectionBook;
        }
        if(TimelineMenuContainer.activeSelf)
        {
            activeLayout = ECollectionLayout.Dinos;
        }

        return activeLayout;
	}

	/// <summary>
	/// The containers, terms, 2D canvas and badge views are hidden here before the intro coroutine
	/// starts; narrator is looked up first so PlayVideoDelayed can use it.
	/// </summary>
	protected void Start()
    {
        categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/");

        narrator = FindObjectOfType<Narrator>();

        IntroCanvasGroup = IntroContainer.GetComponent<CanvasGroup>();
        HomeMenuCanvasGroup = HomeMenuContainer.GetComponent<CanvasGroup>();
        CollectionMenuCanvasGroup = CollectionMenuContainer.GetComponent<CanvasGroup>();
        TimelineMenuCanvasGroup = TimelineMenuContainer.GetComponent<CanvasGroup>();
        HomeMenuContainer.SetActive(false);
        CollectionMenuContainer.SetActive(false);
        TimelineMenuContainer.SetActive(false);

        termsGroup.gameObject.SetActive(false);
        canvas2DGroup.gameObject.SetActive(false);
        continueText.gameObject.SetActive(false);
        
        CompletedPageContainer.gameObject.SetActive(false);
        CompletedBadgeSprite.gameObject.SetActive(false);
        StartCoroutine(PlayVideoDelayed());
	}

    /// <summary>
    /// On AfterSceneLoad, picks the panel named by the payload's layout (Oceans reuses the dino
    /// path), then sets the background effect. On BeforeFadeOut, fades this object's audio out.
    /// </summary>
    public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
    {
        if (type == SceneChangeEventType.AfterSceneLoad)
        {
            switch (transitionPayload.CollectionLayout)
            {
                case ECollectionLayout.Home:
                    OnEnterHomeLayout(transitionPayload);
                    break;

                case ECollectionLayout.CollectionBook:
                    OnEnterCollectionBookLayout(transitionPayload);
                    break;

                case ECollectionLayout.Dinos:
                    OnEnterDinoLayout(transitionPayload);
                    break;

                case ECollectionLayout.Oceans:
                    OnEnterOceansLayout(transitionPayload);
                    break;

            }

            // This runs after the layout handler, so its choice replaces the background set by
            // OnEnterHomeLayout. It uses the payload's category if one is given; otherwise it
            // reloads and sorts the categories by ListIndex and uses the first.
            BackgroundVFX backgroundVFX = FindObjectOfType<BackgroundVFX>();
            if (backgroundVFX)
            {
                if (transitionPayload.Category != null)
                {
                    backgroundVFX.SetNewVFX(transitionPayload.Category);
                }
                else
                {
                    CollectibleCategory[] categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/");
                    categories = categories.OrderBy(x => x.ListIndex).ToArray();

                    backgroundVFX.SetNewVFX(categories[0]);
                }
            }
        }

        if (type == SceneChangeEventType.BeforeFadeOut)
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source != null)
            {
                // Fades the volume to 0 over 0.5 s so the sound ends with the screen fade.
                source.DOFade(0f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Hides the intro, fades in the home panel, and sets the background to the first category
    /// flagged defaultVfxBackground.
    /// </summary>
    private void OnEnterHomeLayout(BaseTransitionPayload transitionPayload)
    {
        HideIntro();
        ShowHomeMenu();

        BackgroundVFX backgroundVFX = FindObjectOfType<BackgroundVFX>();
        if (backgroundVFX)
        {
            CollectibleCategory defaultCategory = Array.Find(categories, delegate (CollectibleCategory category)
            {
                return category.defaultVfxBackground;
            });

            backgroundVFX.SetNewVFX(defaultCategory);
        }
    }

    /// <summary>
    /// Shows the collection panel, jumps to the category of the most recently unlocked card, and
    /// updates the home button while home is inactive, so it shows the home sprites and label. A
    /// category in the payload then overrides the jump.
    /// </summary>
    private void OnEnterCollectionBookLayout(BaseTransitionPayload transitionPayload)
    {
        HideIntro();
        ShowMenu();

        NavigateToMostRecentUnlockedCardCategory();
        ToggleHomeMenuSprite();

        if (transitionPayload.Category != null)
        {
            // The matching CategoryView's sibling index is its position in the scroll content;
            // with 7 categories, index 3 gives 3/6 = 0.5.
            int index = GetComponentsInChildren<CategoryView>().FirstOrDefault(c => c.Category == transitionPayload.Category).transform.GetSiblingIndex();
            categoryScrollRect.horizontalNormalizedPosition = (float)index / this.CategoriesLength;
            menuButtonsView.ResetInfo();
        }
    }

    /// <summary>
    /// Shows the collection panel, then SwitchMenu fades the overlay and flips to the timeline
    /// container before the card for the payload's item is selected.
    /// </summary>
    private void OnEnterDinoLayout(BaseTransitionPayload transitionPayload)
    {
        HideIntro();
        ShowMenu();
        SwitchMenu();
        arCardScrollRect.GetComponent<ARCardScrollSnap>().SelectCard(transitionPayload.Item);
    }

    private void OnEnterOceansLayout(BaseTransitionPayload transitionPayload)
    {
        OnEnterDinoLayout(transitionPayload);
    }

    /// <summary>
    /// Ignored while the intro animation is still playing; otherwise it stops the narration and
    /// moves on to the home panel.
    /// </summary>
    public void Continue()
    {
        if (introAnimation && introAnimation.isPlaying)
        {
            return;
        }

        if (narrator)
        {
            narrator.StopNarrator();
        }
        HideIntro();
        ShowHomeMenu();
    }

	/// <summary>
	/// With tween, the scroll eases with OutExpo over 0.75 s and the buttons are hidden when it
	/// starts; without it, the position jumps at once and the button info is reset.
	/// </summary>
	public void NavigateToCategoryByIndex(int index, bool tween)
	{
		if (tween)
        {
            categoryScrollRect.DOHorizontalNormalizedPos((float)index / this.CategoriesLength, 0.75f).OnStart(() =>
            {
                menuButtonsView.Hide();
    
            }).SetEase(Ease.OutExpo);
        }
        else
        {
            categoryScrollRect.horizontalNormalizedPosition = (float)index / this.CategoriesLength;
            menuButtonsView.ResetInfo();
        }
	}

    /// <summary>
    /// A missing key reads as 0. Only a positive index scrolls, and -1 is then stored so the jump
    /// happens only once per stored value; an index of 0 never scrolls.
    /// </summary>
    private void NavigateToMostRecentUnlockedCardCategory()
    {
        int index = PlayerPrefs.GetInt("most_recent_unlocked_card_category_index");
        if (index > 0)
        {
            categoryScrollRect.horizontalNormalizedPosition = (float)index / this.CategoriesLength;
            menuButtonsView.ResetInfo();
            PlayerPrefs.SetInt("most_recent_unlocked_card_category_index", -1);
        }
    }

	/// <summary>
	/// A short 0.1 s fade, then the container is deactivated.
	/// </summary>
	public void HideIntro()
    {
        IntroCanvasGroup.DOFade(0f, 0.1f).OnComplete(() =>
        {
            IntroContainer.SetActive(false);
        });
    }

    void Update()
	{
        // Escape (also the Android back button) closes the terms panel only while it is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && termsGroup.gameObject.activeInHierarchy)
        {
            HideTerms();
        }
	}

	/// <summary>
	/// Fades in both the home panel and the 2D canvas over 0.5 s, hides the collection buttons,
	/// then runs the badge check. The persisted final-badge flag is passed as instant.
	/// </summary>
	private void ShowHomeMenu()
	{
		if (this.locked)
        {
            return;
        }
        this.locked = true;

        HomeMenuCanvasGroup.alpha = 0f;
        HomeMenuContainer.SetActive(true);
        HomeMenuCanvasGroup.DOFade(1f, 0.5f).OnComplete(() =>
        {
            this.locked = false;
        });

        canvas2DGroup.alpha = 0f;
        canvas2DGroup.gameObject.SetActive(true);
        canvas2DGroup.DOFade(1f, 0.5f);

        ButtonContainerCanvas2D.SetActive(false);
        CheckForCompletedUnmarkedBadges(HasPlayedFinalBadgeAnimation);
	}

    /// <summary>
    /// If the final badge has already played, the list stays empty and only the small badge is
    /// shown. Otherwise it collects completed but unmarked categories in ListIndex order.
    /// Initialize runs even with an empty list; the badge coroutine starts only when something was
    /// found.
    /// </summary>
    private void CheckForCompletedUnmarkedBadges(bool instant)
    {
        List<CollectibleCategory> completedUnmarkedCategoryList = new List<CollectibleCategory>();

        if (HasPlayedFinalBadgeAnimation)
        {
            CompletedBadgeSprite.gameObject.SetActive(true);
        }
        else
        {
            CollectibleCategory[] categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/");
            categories = categories.OrderBy(x => x.ListIndex).ToArray();

            foreach (var category in categories)
            {
                if (!category.GetIsCategoryCompleted())
                {
                    continue;
                }

                if (category.IsMarkedCompleted)
                {
                    continue;
                }

                completedUnmarkedCategoryList.Add(category);
            }
        }

        CategoryItemViewContent.Initialize(instant, completedUnmarkedCategoryList);

        if (completedUnmarkedCategoryList.Count == 0)
        {
            return;
        }

        StartCoroutine(PlayCompletedUnmarkedCategoryBadgeAnimations(completedUnmarkedCategoryList));
    }

    /// <summary>
    /// Blocks input, waits 3 s, dims the backdrop to half over 0.5 s, then gives each badge a 3 s
    /// slot before undimming. Two badges take 3 + 0.5 + 3 + 3 + 0.5 = 10 s. Each pop-up uses 0.25 +
    /// 0.35 + 1.5 + 0.35 = 2.45 s, which fits in its slot.
    /// </summary>
    private IEnumerator PlayCompletedUnmarkedCategoryBadgeAnimations(List<CollectibleCategory> completedUnmarkedCategoryList)
    {
        BadgeBackdropScreen.raycastTarget = true;
        CategoryItemViewContent.DisableButtons();

        yield return new WaitForSeconds(3f);

        // Stops any fade still running on the backdrop so the new fade is the only one driving its
        // alpha.
        BadgeBackdropScreen.DOKill();
        BadgeBackdropScreen.DOFade(0.5f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < completedUnmarkedCategoryList.Count; ++i)
        {
            OnFadeInCategoryBadge(completedUnmarkedCategoryList[i]);

            float delayBetweenBadges = 3f;
            yield return new WaitForSeconds(delayBetweenBadges);
        }

        BadgeBackdropScreen.DOFade(0f, 0.5f);
        yield return new WaitForSeconds(0.5f);

        BadgeBackdropScreen.raycastTarget = false;
        CategoryItemViewContent.EnableButtons();

        // The final badge follows the category badges after 0.5 s if it has not played yet;
        // CanAnimate still decides whether it runs.
        if (!HasPlayedFinalBadgeAnimation)
        {
            AnimateCompletedBadgeSprite(0.5f);
        }

        yield break;
    }

    /// <summary>
    /// Same guarded fade-in as ShowHomeMenu, but for the collection panel and without the badge
    /// check.
    /// </summary>
    public void ShowMenu()
    {
		if (this.locked)
        {
            return;
        }
        this.locked = true;
        
        CollectionMenuCanvasGroup.alpha = 0f;
        CollectionMenuContainer.SetActive(true);

        CollectionMenuCanvasGroup.DOFade(1f, 0.5f).OnComplete(() =>
        {
            this.locked = false;
        });

        canvas2DGroup.alpha = 0f;
        canvas2DGroup.gameObject.SetActive(true);
        canvas2DGroup.DOFade(1f, 0.5f);
    }

    /// <summary>
    /// The 2D canvas stops taking raycasts and is hidden before the terms fade in over 0.5 s.
    /// </summary>
    public void ShowTerms()
    {
        canvas2DGroup.blocksRaycasts = false;
        termsGroup.blocksRaycasts = true;
        canvas2DGroup.gameObject.SetActive(false);
        termsGroup.alpha = 0;
        termsGroup.gameObject.SetActive(true);

        termsGroup.DOFade(1f, 0.5f).OnComplete(() =>
        {
            OnCompleteShowTerms();
        });
    }

    private void OnCompleteShowTerms()
    {

    }

    /// <summary>
    /// The 2D canvas reappears at once and the terms stop catching raycasts straight away while
    /// they are still fading out. OnCompleteHideTerms gives raycasts back to the canvas after the
    /// fade.
    /// </summary>
    public void HideTerms()
    {
        canvas2DGroup.gameObject.SetActive(true);
        termsGroup.DOFade(0f, 0.5f).OnComplete(() =>
        {
            OnCompleteHideTerms();
        });

        termsGroup.blocksRaycasts = false;
    }

    private void OnCompleteHideTerms()
    {
        termsGroup.gameObject.SetActive(false);
        canvas2DGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// On the first load in a run, starts the narration and the intro animation; on later loads it
    /// disables the narrator component instead. Either way the continue text appears after
    /// videoStatupDelay.
    /// </summary>
    private IEnumerator PlayVideoDelayed()
    {
        if (!introPlayedFirstTime)
        {
            if (narrator)
            {
                narrator.StartNarrator(introAudioClip, 2f);
            }
            AnimationHelper.PlayFirstAvailableAnimation(introAnimation, WrapMode.Default);
            introPlayedFirstTime = true;
        }
        else if (narrator)
        {
            narrator.enabled = false;
        }

        yield return new WaitForSeconds(videoStatupDelay);

        continueText.gameObject.SetActive(true);
    }
	
	/// <summary>
	/// Behaves exactly like Continue, including the check for a playing intro.
	/// </summary>
	private void OnVideoEnded()
	{
		Continue();
	}

	/// <summary>
	/// The lock stops repeated taps from starting a second switch; it is not cleared here, since
	/// the scene is being replaced.
	/// </summary>
	public void GoToScanner()
	{
        if (this.locked)
        {
            return;
        }
		this.locked = true;
        SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload
            {
                TargetSceneType = SceneType.ARScanner
            });
	}

    /// <summary>
    /// Home active means go to collections; anything else goes to home.
    /// </summary>
    public void SwitchHomeMenu()
    {
        if (HomeMenuContainer.activeSelf)
        {
            SwitchToCollectionsMenu();
        }
        else
        {
            SwitchToHomeContainer();
        }
    }

    /// <summary>
    /// While the overlay covers the screen, a visible timeline is first flipped back (containers
    /// and switch button) so the next show of collections starts from the book. Then every menu
    /// container is disabled, home is enabled, and the default background is set. The overlay
    /// clears 0.2 s later over 0.3 s.
    /// </summary>
    private void SwitchToHomeContainer()
    {
        TransitionScreen.raycastTarget = true;
        // Killing without completing stops an earlier fade, and its OnComplete does not run
        // against the new state.
        TransitionScreen.DOKill();

        TransitionScreen.DOFade(1f, 0.3f).OnComplete(() =>
        {
            if (TimelineMenuContainer.activeSelf)
            {
                ToggleARContainer();
                ToggleCollectionsContainer();
                ToggleSprite();
            }

            DisableMenuContainers();
            EnableHomeContainer();

            ToggleHomeMenuSprite();

            BackgroundVFX backgroundVFX = FindObjectOfType<BackgroundVFX>();
            CollectibleCategory defaultCategory = Array.Find(categories, delegate (CollectibleCategory category)
            {
                return category.defaultVfxBackground;
            });

            backgroundVFX.SetNewVFX(defaultCategory);

            TransitionScreen.DOKill();
            TransitionScreen.DOFade(0f, 0.3f).SetDelay(0.2f).OnComplete(() =>
            {
                TransitionScreen.raycastTarget = false;
            });
        });
    }

    private void DisableMenuContainers()
    {
        CollectionMenuContainer.SetActive(false);
        TimelineMenuContainer.SetActive(false);
        NavigationContainer.SetActive(false);
        ButtonContainerCanvas2D.SetActive(false);
    }

    /// <summary>
    /// Runs the badge check before activating home; the small final badge is shown when the final
    /// animation has already played.
    /// </summary>
    private void EnableHomeContainer()
    {
        CheckForCompletedUnmarkedBadges(HasPlayedFinalBadgeAnimation);

        HomeMenuContainer.SetActive(true);
        if (HasPlayedFinalBadgeAnimation)
        {
            CompletedBadgeSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// True only when at least one item exists and every item is unlocked: 10 items with 9 unlocked
    /// gives false, and 10 of 10 gives true.
    /// </summary>
    private bool CanAnimate()
    {
        bool canAnimate = false;

        CollectibleItem[] items = Resources.LoadAll<CollectibleItem>("Collectibles/Items/");
        if (items.Length == 0)
        {
            return canAnimate;
        }

        int numUnlockedItems = 0;
        foreach (var item in items)
        {
            if (item.IsUnlocked)
            {
                ++numUnlockedItems;
            }
        }

        if (numUnlockedItems == 0)
        {
            return canAnimate;
        }

        if (numUnlockedItems == items.Length)
        {
            canAnimate = true;
        }

        return canAnimate;
    }

    /// <summary>
    /// Dims the overlay to half after delay, then shows the final badge, and clears the overlay 3.5
    /// s later. The badge's own 0.25 + 0.35 + 2.5 + 0.35 = 3.45 s sequence ends just before that.
    /// </summary>
    private void AnimateCompletedBadgeSprite(float delay = 3f)
    {
        if (!CanAnimate())
        {
            return;
        }

        TransitionScreen.raycastTarget = true;
        CategoryItemViewContent.DisableButtons();

        TransitionScreen.DOKill();
        TransitionScreen.DOFade(0.5f, 0.5f).SetDelay(delay).OnComplete(() =>
        {
            OnFadeInFinalBadge();

            TransitionScreen.DOFade(0f, 0.5f).SetDelay(3.5f).OnComplete(() =>
            {
                TransitionScreen.raycastTarget = false;
                CategoryItemViewContent.EnableButtons();
            });
        });

        // Stored as soon as the animation is scheduled, so entering home again before it ends only
        // shows the small badge.
        HasPlayedFinalBadgeAnimation = true;
    }

    /// <summary>
    /// Fills the pop-up with the category's badge and texts, plays the completion clip, and scales
    /// it from 0 to 1. The category is marked only after the scale-in finishes, so it is not queued
    /// again.
    /// </summary>
    private void OnFadeInCategoryBadge(CollectibleCategory category)
    {
        CompletedPageSprite.sprite = category.CompletionBadge;
        CompletedPageHeaderText.text = category.CategoryCompletionHeaderText;
        CompletedPageAreaText.text = category.CategoryCompletionAreaText;

        CompletedPageContainer.gameObject.transform.localScale = Vector3.zero;
        CompletedPageContainer.gameObject.SetActive(true);

        AudioSource source = GetComponent<AudioSource>();
        source.clip = CompletionBadgeClip;
        source.Play();

        CompletedPageContainer.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutCubic).SetDelay(0.25f).OnComplete(() =>
        {
            CompletedPageContainer.transform.localScale = Vector3.one;
            category.IsMarkedCompleted = true;
            OnFadeOutCategoryBadge(1.5f);
        });
    }

    /// <summary>
    /// Holds for delay seconds, then scales the pop-up down over 0.35 s and hides it.
    /// </summary>
    private void OnFadeOutCategoryBadge(float delay)
    {
        CompletedPageContainer.gameObject.transform.localScale = Vector3.one;
        CompletedPageContainer.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InCubic).SetDelay(delay).OnComplete(() =>
        {
            CompletedPageContainer.transform.localScale = Vector3.zero;
            CompletedPageContainer.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Reuses the category pop-up with the overall badge sprite and empty texts, and holds it for
    /// 2.5 s.
    /// </summary>
    private void OnFadeInFinalBadge()
    {
        CompletedPageSprite.sprite = CompletionBadgeSprite;
        CompletedPageHeaderText.text = string.Empty;
        CompletedPageAreaText.text = string.Empty;

        CompletedPageContainer.gameObject.transform.localScale = Vector3.zero;
        CompletedPageContainer.gameObject.SetActive(true);

        AudioSource source = GetComponent<AudioSource>();
        source.clip = CompletionBadgeClip;
        source.Play();

        CompletedPageContainer.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutCubic).SetDelay(0.25f).OnComplete(() =>
        {
            CompletedPageContainer.transform.localScale = Vector3.one;
            OnFadeOutFinalBadge(2.5f);
        });
    }

    /// <summary>
    /// After the large badge shrinks away, the small badge on the home panel pops in.
    /// </summary>
    private void OnFadeOutFinalBadge(float delay)
    {
        CompletedPageContainer.gameObject.transform.localScale = Vector3.one;
        CompletedPageContainer.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.InCubic).SetDelay(delay).OnComplete(() =>
        {
            CompletedPageContainer.transform.localScale = Vector3.zero;
            CompletedPageContainer.gameObject.SetActive(false);

            OnFadeInSmallFinalBadge();
        });
    }

    /// <summary>
    /// Scales the small home badge from 0 to 1 after 0.25 s; it stays visible afterwards.
    /// </summary>
    private void OnFadeInSmallFinalBadge()
    {
        CompletedBadgeSprite.gameObject.transform.localScale = Vector3.zero;
        CompletedBadgeSprite.gameObject.SetActive(true);

        CompletedBadgeSprite.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutCubic).SetDelay(0.25f).OnComplete(() =>
        {
            CompletedBadgeSprite.transform.localScale = Vector3.one;
        });
    }

    private void DisableHomeContainer()
    {
        HomeMenuContainer.SetActive(false);
    }

    /// <summary>
    /// Under the overlay: hides home, shows the navigation, buttons and collection containers,
    /// hides the small badge, and sets the background to the category the menu buttons currently
    /// point at.
    /// </summary>
    public void SwitchToCollectionsMenu()
    {
        TransitionScreen.raycastTarget = true;
        TransitionScreen.DOKill();

        TransitionScreen.DOFade(1f, 0.3f).OnComplete(() =>
        {
            DisableHomeContainer();

            // Runs after home is disabled, so the button switches to the home sprites and label.
            ToggleHomeMenuSprite();
            NavigationContainer.SetActive(true);
            ButtonContainerCanvas2D.SetActive(true);
            CollectionMenuContainer.SetActive(true);
            CompletedBadgeSprite.gameObject.SetActive(false);

            BackgroundVFX backgroundVFX = FindObjectOfType<BackgroundVFX>();
            if (backgroundVFX)
            {
                backgroundVFX.SetNewVFX(menuButtonsView.GetCurrentCategory());
            }

            TransitionScreen.DOFade(0f, 0.3f).SetDelay(0.2f).OnComplete(() =>
            {
                TransitionScreen.raycastTarget = false;
            });
        });
    }

    public void SwitchMenu()
    {
        ToggleTransitionScreen();
    }

    /// <summary>
    /// Flips between the collection book and the timeline behind the overlay, with the same 0.3 s
    /// in, 0.2 s pause and 0.3 s out as the other switches.
    /// </summary>
    private void ToggleTransitionScreen()
    {
        TransitionScreen.raycastTarget = true;

        TransitionScreen.DOFade(1f, 0.3f).OnComplete(() =>
        {
            // Order matters: ToggleCollectionsContainer and ToggleSprite read the timeline's new
            // state, which ToggleARContainer has just set.
            ToggleARContainer();
            ToggleCollectionsContainer();
            ToggleSprite();
            ToggleHomeMenuSprite();

            TransitionScreen.DOFade(0f, 0.3f).SetDelay(0.2f).OnComplete(() =>
            {
                TransitionScreen.raycastTarget = false;
            });
        });
    }
    
    /// <summary>
    /// Inverts the timeline, collectors info and navigation containers. The background follows the
    /// menu's current category when collectors info is visible, and the snapped AR card's category
    /// otherwise. The first category child is cached before its width is adjusted.
    /// </summary>
    private void ToggleARContainer()
    {
        TimelineMenuContainer.SetActive(!TimelineMenuContainer.activeSelf);
        CollectorsInfoContainer.SetActive(!CollectorsInfoContainer.activeSelf);
        NavigationContainer.SetActive(!NavigationContainer.activeSelf);

        BackgroundVFX backgroundVFX = FindObjectOfType<BackgroundVFX>();

        if (CollectorsInfoContainer.activeSelf)
        {
            backgroundVFX.SetNewVFX(menuButtonsView.GetCurrentCategory());
        }
        else
        {
            backgroundVFX.SetNewVFX(this.arCardScrollSnap.GetSnapTarget().GetCategory);
        }

		if (!this.categoryRect)
		{
			this.categoryRect = Content.GetChild(0).GetComponent<RectTransform>();
        }

		if (!this.categoryView)
		{
            this.categoryView = Content.GetChild(0).GetComponent<CategoryView>();	
        }

        StartCoroutine(TempFixWidth());
    }

    private void ToggleCollectionsContainer()
    {
        // The collection book is visible exactly when the timeline is hidden.
        CollectionMenuContainer.SetActive(!TimelineMenuContainer.activeSelf);
    }

    /// <summary>
    /// The button shows where it leads: with home active it shows the collection sprites and label,
    /// otherwise the home ones. Normal and highlighted use the on sprite; pressed and disabled use
    /// the off sprite.
    /// </summary>
    private void ToggleHomeMenuSprite()
    {
        Sprite onSprite = HomeMenuContainer.activeSelf ? CollectionsSpriteOn : HomeSpriteOn;
        Sprite offSprite = HomeMenuContainer.activeSelf ? CollectionsSpriteOff : HomeSpriteOff;

        homeButtonText.text = HomeMenuContainer.activeSelf ? collectionViewString : homeViewString;
        homeButton.image.sprite = onSprite;
        SpriteState state = new SpriteState();
        state.highlightedSprite = onSprite;
        state.pressedSprite = offSprite;
        state.disabledSprite = offSprite;
        homeButton.spriteState = state;
    }

    /// <summary>
    /// Same pattern for the switch button: with the timeline active it offers the collection view,
    /// otherwise the AR/VR card timeline.
    /// </summary>
    private void ToggleSprite()
    {
        Sprite onSprite = TimelineMenuContainer.activeSelf ? CollectionsSpriteOn : ARSpriteOn;
        Sprite offSprite = TimelineMenuContainer.activeSelf ? CollectionsSpriteOff : ARSpriteOff;

        switchButtonText.text = TimelineMenuContainer.activeSelf ? collectionViewString : timelineViewString;
        switchButton.image.sprite = onSprite;
        SpriteState state = new SpriteState();
        state.highlightedSprite = onSprite;
        state.pressedSprite = offSprite;
        state.disabledSprite = offSprite;
        switchButton.spriteState = state;
    }

    /// <summary>
    /// Waits for the end of the frame so the containers toggled this frame have been laid out, then
    /// sets the first category's width from categoryView.TargetWidth with a fixed height.
    /// </summary>
    private IEnumerator TempFixWidth()
    {
        yield return new WaitForEndOfFrame();
        categoryRect.sizeDelta = new Vector2(categoryView.TargetWidth, 1080);

        yield return null;
    }
}
