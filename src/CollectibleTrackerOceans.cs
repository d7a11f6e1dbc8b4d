/*
 * Shows or hides an ocean collectible's AR actor as Vuforia reports its image target found or
 * lost. Start registers this component as the target's event handler and hides the actor, and from
 * then on OnTrackableStateChanged drives everything. A new find starts a 1.5 second delayed reveal
 * that makes the shared ARTarget wobble, and a loss cancels it. The reveal either hands the item
 * to the CardUnlocker or shows the actor and tutorial and notifies the ARTarget. Two context-menu
 * commands pair trackers with collectible assets by sorted order.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using Utils;

public class CollectibleTrackerOceans : MonoBehaviour, ITrackableEventHandler
{
    public CollectibleItem CollectibleItem;
    public ARAmbienceRange ARAmbienceRange;

    private ImageTargetBehaviour trackableBehaviour;

    private FreerangeFollower freeRangeFollower;

    private ARTarget arTarget;

    private CardUnlocker cardUnlocker;

    /// <summary>
    /// Last status received. It is read by TestCurrentState and is updated only in
    /// OnTrackableStateChanged.
    /// </summary>
    private TrackableBehaviour.Status currentStatus;

    private void Awake()
    {
        freeRangeFollower = GetComponentInChildren<FreerangeFollower>();

        arTarget = FindObjectOfType<ARTarget>();

        cardUnlocker = FindObjectOfType<CardUnlocker>();
    }

    private void Start()
    {
        trackableBehaviour = GetComponent<ImageTargetBehaviour>();
        if (trackableBehaviour)
        {
            trackableBehaviour.RegisterTrackableEventHandler(this);
        }

        // Keeps the actor hidden until the target is first found, which also raises ARActor_Hidden
        // at startup.
        HideActor();
    }

    public void OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status previousStatus, Vuforia.TrackableBehaviour.Status newStatus)
    {
        // Read before currentStatus is overwritten, so it reflects the status stored by the
        // previous call rather than the previousStatus argument.
        bool wasFound = TestCurrentState();
        currentStatus = newStatus;

        if (TestCurrentState())
        {
            // Started by name so that the StopCoroutine call by the same name can cancel a pending
            // reveal. A change from one found status to another keeps the reveal already started.
            if (!wasFound)
            {
                StartCoroutine("HandleTrackingFoundDelayed");
            }
        }
        else
        {
            // A loss within the 1.5 second delay cancels the pending reveal, so a brief detection
            // never shows the actor.
            StopCoroutine("HandleTrackingFoundDelayed");

            OnTrackingLost();
        }
    }

    /// <summary>
    /// TRACKED, DETECTED and EXTENDED_TRACKED count as found, and any other status counts as lost.
    /// </summary>
    private bool TestCurrentState()
    {
        return currentStatus == TrackableBehaviour.Status.TRACKED ||
                currentStatus == TrackableBehaviour.Status.DETECTED ||
                currentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;
    }

	private IEnumerator HandleTrackingFoundDelayed()
	{
        if (arTarget)
        {
            arTarget.ToggleWobble(true);
        }

        yield return new WaitForSeconds(1.5f);

		// Rechecked after the wait because the status can change during it.
		if(TestCurrentState())
		{
            OnTrackingFound();

            if (arTarget)
            {
                arTarget.ToggleWobble(false);
            }
        }
	}
    
    private void OnTrackingFound()
    {
        // When RegisterCard returns true for this item, the actor, the tutorial and the ARTarget
        // notification are all skipped.
        if (cardUnlocker && cardUnlocker.RegisterCard(this.CollectibleItem))
        {
            return;
        }

        ShowActor();

        ShowTutorial();

        if(arTarget)
        {
            arTarget.OnTargetFound();
        }
    }

    private void OnTrackingLost()
    {
        if (arTarget)
        {
            arTarget.OnTargetLost();
        }

        HideActor();
    }

    private void ShowActor()
    {
        SetVisibility(true);

        EnableFreeRangeFollower(true);

        WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.ARActor_Shown, this, this.CollectibleItem);
    }

    private void HideActor()
    {
        SetVisibility(false);

        EnableFreeRangeFollower(false);

        WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.ARActor_Hidden, this, this.CollectibleItem);
    }

    private void EnableFreeRangeFollower(bool enable)
    {
        if (!freeRangeFollower)
        {
            return;
        }
        freeRangeFollower.enabled = enable;
    }

    private void SetVisibility(bool value)
    {
        // Toggles only direct children. The renderer pass below also reaches deeper descendants
        // and this object's own renderers, including those under inactive objects because of the
        // true argument.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(value);
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        foreach (var c in renderers)
        {
            c.enabled = value;
        }
    }

    private void ShowTutorial()
    {
        UITutorialFade tuto = FindObjectOfType<UITutorialFade>();
        if (tuto)
        {
            tuto.Play();
        }
    }

    [ContextMenu("Update GameObject Name")]
    void UpdateGameObjectName()
    {
        CollectibleItem[] items = Resources.LoadAll<CollectibleItem>("Collectibles/Items");
        System.Array.Sort(items, new AlphanumComparator());
        CollectibleTrackerOceans[] trackers = FindObjectsOfType<CollectibleTrackerOceans>();
        System.Array.Sort(trackers, new AlphanumComparator());

        for (int i = 0; i < trackers.Length; i++)
        {
            if (this == trackers[i])
            {
                gameObject.name = CollectibleItem.name;
            }
        }
    }

    [ContextMenu("Update Collectible Item")]
    void UpdateNames()
    {
        CollectibleItem[] items = Resources.LoadAll<CollectibleItem>("Collectibles/Items");
        System.Array.Sort(items, new AlphanumComparator());
        CollectibleTrackerOceans[] trackers = FindObjectsOfType<CollectibleTrackerOceans>();
        System.Array.Sort(trackers, new AlphanumComparator());

        // The tracker at position i in sorted tracker order takes the item at position i in sorted
        // item order, so the third tracker gets the third item.
        for (int i = 0; i < trackers.Length; i++)
        {
            if (this == trackers[i])
            {
                CollectibleItem = items[i];
            }
        }
    }

}
