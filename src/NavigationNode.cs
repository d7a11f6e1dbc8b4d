/*
 * Represents one travel point: a gaze or tap target whose world-space canvas marker faces the
 * camera rig and whose collider grows with camera distance. Clicking a visible node asks the
 * motion controller to travel there, hides every node and dispatches NavigationNode_Clicked;
 * arrival dispatches NavigationNode_Completed. When the narrator stops talking, the node the
 * player stands on reveals its reachable links one after another, nearest first. Initialize must
 * run before any click or reveal, since it hooks the gaze signals and records the full marker
 * scale that Show tweens back to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

[RequireComponent(typeof(GazeListener), typeof(SphereCollider))]
public class NavigationNode : MonoBehaviour, IWorldEventListener
{
	public CollectibleItem Item { get => item; set => item = value; }

	/// <summary>
	/// Only the node matching the controller's current node reacts, so only the player's current
	/// links are revealed.
	/// </summary>
	public void NotifyWorldEvent(WorldEventType eventType, MonoBehaviour sender, object customArg)
	{
		if (eventType == WorldEventType.Narrator_StopTalking)
		{
			NavigationMotionController navMC = FindObjectOfType<NavigationMotionController>();
			if (!navMC) return;
			if (gameObject != navMC.CurrentNavigationNode.gameObject) return;
			ShowReachableNodes();
		}
	}
	/// <summary>
	/// Assigned from the linker's serialized containers; a locked item deactivates the node at
	/// Start.
	/// </summary>
	private CollectibleItem item;
	private GazeListener myGazeListener;
	private SphereCollider myCollider;
	private List<NavigationNode> otherNodes;
	private Canvas canvas;
	private CanvasGroup canvasGroup;
	private TALROVANCamRig3 camRig;

	/// <summary>
	/// Marker scale recorded by Initialize, after ScaleMarker has applied the scene's size.
	/// </summary>
	private Vector3 canvasIdentityScale;
	private float colliderIdentityRadius;
	/// <summary>
	/// The collider grows only once the view height at the node's distance exceeds 20 units, since
	/// 20 × 0.05 = 1.
	/// </summary>
	private float frustumHeightPercentage = 0.05f;
	private Vector2 mouseDownPos;
	private float dragDistPixelsSQR;
	private float dragDistanceCM = 0.25f;

	/// <summary>
	/// Outgoing links only; SetDirectionalLink adds no duplicates and never this node itself.
	/// </summary>
	private List<NavigationNode> reachableNodes = new List<NavigationNode>();


	/// <summary>
	/// Starts true so the first Hide takes effect; Show and Hide return early when already in the
	/// wanted state.
	/// </summary>
	private bool isVisible = true;

	private void Awake()
	{
		WorldEventDispatcher.Instance.RegisterListener(this);
		GetReferences();
		// Applies the scene's marker size, which Initialize later records as the full scale.
		ScaleMarker();
		// Base radius, taken before UpdateScales starts scaling it.
		colliderIdentityRadius = myCollider.radius;
		// Converts 0.25 cm to pixels and squares it, to compare against squared drag length; at
		// 254 dpi that is 25 px, stored as 625. An unknown dpi (reported as 0) counts as 160.
		dragDistPixelsSQR = dragDistanceCM / 2.54f * (Screen.dpi > 0 ? Screen.dpi : 160f);
		dragDistPixelsSQR *= dragDistPixelsSQR;
	}

	private void GetReferences()
	{
		myGazeListener = GetComponent<GazeListener>();
		myCollider = GetComponent<SphereCollider>();
		canvas = GetComponentInChildren<Canvas>();
		canvasGroup = canvas.GetComponent<CanvasGroup>();
		camRig = FindObjectOfType<TALROVANCamRig3>();
	}

	private void Start()
	{
		// A node with no item stays active; only a locked item hides it.
		if (item != null && item.IsUnlocked == false)
		{
			gameObject.SetActive(false);
			return;
		}
	}

	public void Initialize(List<NavigationNode> allNodes)
	{
		myGazeListener.GazeCompleteSignal.AddListener(OnGazeCompleted);
		myGazeListener.TakeFocusSignal.AddListener(OnGazeTookFocus);

		canvasIdentityScale = canvas.transform.localScale;
		// Keeps the shared list by reference; HideAllOtherNodes walks it.
		otherNodes = allNodes;
	}

	public void SetDirectionalLink(NavigationNode node)
	{
		if (!reachableNodes.Contains(node) && node != this)
		{
			reachableNodes.Add(node);
		}
	}

	public void SpawnPlayerAtNode()
	{
		try
		{
			NavigationMotionController movementController = FindObjectOfType<NavigationMotionController>();
			if (movementController != null)
			{
				movementController.Teleport(this);
			}
		}
		catch(Exception e)
		{
			Debug.Log("SpawnPlayerAtNode ERROR! " + e.Message + e.StackTrace);
		}
		// Reveal visual node item
		Hide(true);
		// Instant hiding finishes the shrink tweens at once; reachable nodes come back later, when
		// the narrator stops talking.
		HideAllOtherNodes(true);
	}

	private void OnDestroy()
	{
		if (myGazeListener != null)
		{
			myGazeListener.GazeCompleteSignal.RemoveListener(OnGazeCompleted);
			myGazeListener.TakeFocusSignal.RemoveListener(OnGazeTookFocus);
		}

		WorldEventDispatcher.Instance.RemoveListener(this);
	}

	private void OnGazeTookFocus()
	{
		if (!isVisible) return;
		transform.DOPunchScale(Vector3.one * 0.9f, 0.2f);
	}

	private void OnGazeCompleted()
	{
		if (!isVisible) return;
		OnNavigationClicked();
	}

	private void OnMouseDown()
	{
		// The press position lets release tell a tap from a camera drag.
		mouseDownPos = Input.mousePosition;
	}

	private void OnMouseUp()
	{
		if (!isVisible) return;
		// If we had a small enough drag during this click, consider this a button click!
		if (((Vector2)Input.mousePosition - mouseDownPos).sqrMagnitude < dragDistPixelsSQR)
		{
			// Kills running tweens on this transform so the punch starts from the resting scale.
			transform.DOKill();
			transform.DOPunchScale(Vector3.one * 0.9f, 0.25f);
			OnNavigationClicked();
		}
	}

	private void Update()
	{
		UpdateVisualState();
		UpdateScales();
	}

	private void UpdateVisualState()
	{
		canvas.transform.LookAt(camRig.transform);
	}

	private void UpdateScales()
	{
		if (Camera.main != null)
		{
			// Compute the world width from the canvas width.
			float cameraDistance = (Camera.main.transform.position - transform.position).magnitude;
			// The visible height at the node's distance. With a 60° field of view at 100 units it
			// is about 115.5; times 0.05 that gives 5.77, so the radius is about 5.8 times its
			// base. Below 20 units of height the factor stays 1.
			float frustumHeight = 2.0f * cameraDistance * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
			myCollider.radius = colliderIdentityRadius * Mathf.Max(1, frustumHeight * frustumHeightPercentage);
		}
	}

	private void OnNavigationClicked()
	{
		NavigationMotionController navigationController = FindObjectOfType<NavigationMotionController>();
		if (navigationController != null)
		{
			// The item is passed on so the controller can narrate it on arrival.
			navigationController.MoveToTarget(this, item, OnMotionControllerMoveToTargetFinishedHandler);
		}

		HideAllOtherNodes(false);
		Hide(false, 0.5f);

		WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.NavigationNode_Clicked, this);
	}

	private void OnMotionControllerMoveToTargetFinishedHandler()
	{
		// Outside VR the rig orientation is reset on arrival; in VR it is left as it is.
		if (camRig && !camRig.IsInVR())
		{
			camRig.ResetOrientation();
		}
		WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.NavigationNode_Completed, this);
	}

	private void ShowReachableNodes()
	{
		if (reachableNodes == null) return;

		Vector3 myPos = transform.position;
		// Sorts the links by distance from this node so nearer ones appear first.
		reachableNodes.Sort((NavigationNode a, NavigationNode b) =>
		{
			Vector3 arrToTarget = a.transform.position - myPos;
			float distToA = arrToTarget.magnitude;
			return distToA.CompareTo((b.transform.position - myPos).magnitude);
		});

		for (int i = 0; i < reachableNodes.Count; i++)
		{
			// Each reveal is delayed 0.2 s per rank: the nearest at 0.2 s, the second at 0.4 s,
			// and so on.
			reachableNodes[i].Show(i + 1);
		}
	}

	private void HideAllOtherNodes(bool instant)
	{
		if (otherNodes == null) return;
		foreach (NavigationNode node in otherNodes)
		{
			if (node == this) continue;
			node.Hide(instant);
		}
	}

	private void Show(int index)
	{
		if (isVisible) return;
		isVisible = true;

		DOTween.Kill(canvas.transform);
		// The object is reactivated when the delayed scale-up starts, and the collider only when
		// it finishes, so a growing marker cannot be clicked.
		canvas.transform.DOScale(canvasIdentityScale, 0.45f).SetEase(Ease.OutBack).SetDelay(0.2f * index).OnStart(() =>
		{
			gameObject.SetActive(true);
		}).OnComplete(() =>
		{
			myCollider.enabled = true;
		});
	}

	private void Hide(bool instant, float delay = 0, float duration = 0.45f)
	{
		if (!isVisible) return;
		isVisible = false;

		// Killing canvas tweens first stops a pending Show from reactivating the object after this
		// hide.
		DOTween.Kill(canvas.transform);
		myCollider.enabled = false;
		Tween tween = canvas.transform.DOScale(0, duration).SetEase(Ease.InExpo).OnComplete(() =>
		{
			gameObject.SetActive(false);
		}).SetDelay(delay);
		// Completing at once applies scale 0 and runs OnComplete now, deactivating the object this
		// frame.
		if (instant) tween.Complete();
	}

	/// <summary>
	/// Also callable from the inspector context menu to preview the marker size in the editor.
	/// </summary>
	[ContextMenu("Apply Marker Scale")]
	private void ScaleMarker()
	{
		GetReferences();

		string sceneName = SceneManager.GetActiveScene().name;
		// Compares the active scene's name with each collection's SceneName. The first match sets
		// the scale; with no match the scale stays untouched.
		var collections = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/");
		for (int i = 0; i < collections.Length; i++)
		{
			if (sceneName == collections[i].SceneName)
			{
				float scale = collections[i].NavigationNodeSize;
				canvas.transform.localScale = new Vector3(scale, scale, scale);
				break;
			}
		}
	}
}
