/*
 * Moves the player object between navigation nodes. Teleport snaps position and heading.
 * MoveToTarget records the target node and item, then runs a coroutine that tweens position,
 * rotation and the camera rig's yaw, waits out the travel time, turns the game UI, starts a random
 * intro clip for the item and calls the finish callback. Other components read the stored current
 * item and node when switching scenes or reacting to the narrator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NavigationMotionController : MonoBehaviour
{
	[SerializeField]
	private GameObject CreatureInfo;
	[SerializeField]
	private Text TitleText;
	[SerializeField]
	private Text DescriptionText;

	private CollectibleItem currentItem;
	private NavigationNode currentNavigationNode;
	private TALROVANCamRig3 camRig;
	private GameSceneUI gamesceneUI;

	public CollectibleItem CurrentItem { get => currentItem; set => currentItem = value; }
	public NavigationNode CurrentNavigationNode { get => currentNavigationNode; set => currentNavigationNode = value; }

	private void Awake()
	{
		camRig = FindObjectOfType<TALROVANCamRig3>();
		gamesceneUI = FindObjectOfType<GameSceneUI>();
	}

	public void Teleport(NavigationNode target)
	{
		try
		{
			if (camRig != null && target != null)
			{
				transform.position = target.transform.position;
				// The node's world rotation becomes this object's local rotation, and the rig gets
				// the same yaw before ResetOrientation.
				transform.localEulerAngles = target.transform.eulerAngles;
				camRig.transform.eulerAngles = target.transform.eulerAngles;
				camRig.ResetOrientation();
			}

		}
		catch (Exception e)
		{
			Debug.Log("Teleport ERROR: " + e.Message + e.StackTrace);
		}
	}

	public void MoveToTarget(NavigationNode target, CollectibleItem item, Action finishedCallback)
	{
		if (target == null || item == null)
		{
			return;
		}

		try
		{
			CurrentNavigationNode = target;
			CurrentItem = item;

			float dist = Vector3.Distance(transform.position, target.transform.position);
			// Speed is 28 units per second, clamped to 2 to 6 s. For example, 28 units gives 1 s,
			// raised to 2; 112 units gives 4 s; 280 units gives 10 s, cut to 6.
			float travelTime = dist / 28.0f;
			float clampedTime = Mathf.Clamp(travelTime, 2, 6);

			// Stopping earlier coroutines keeps an unfinished trip from firing its callback once a
			// new trip begins.
			StopAllCoroutines();
			StartCoroutine(NavigateToNewLocationRoutine(target, item, clampedTime, finishedCallback));

		}
		catch (Exception e)
		{
			Debug.Log("MoveToTarget ERROR: " + e.Message + e.StackTrace);
		}
	}

	private IEnumerator NavigateToNewLocationRoutine(NavigationNode target, CollectibleItem item, float travelTime, Action finishedCallback)
	{
		Narrator narrator = FindObjectOfType<Narrator>();

		// Flattening the target to the player's height keeps the facing rotation level, with no
		// pitch toward higher or lower nodes.
		Vector3 sameHeightPosition = target.transform.position;
		sameHeightPosition.y = transform.position.y;
		Quaternion rotationTowardsDestination = Quaternion.LookRotation((sameHeightPosition - transform.position).normalized, Vector3.up);

		// The turn finishes at 75% of the trip, so the player faces the destination before
		// arriving.
		transform.DORotate(rotationTowardsDestination.eulerAngles, travelTime * 0.75f).SetEase(Ease.InOutCubic);
		transform.DOMove(target.transform.position, travelTime).SetEase(Ease.InOutCubic);
		camRig.TweenYaw(rotationTowardsDestination.eulerAngles.y, travelTime, Ease.InOutQuad);
		yield return new WaitForSeconds(travelTime);

		if (gamesceneUI != null) gamesceneUI.transform.DORotate(target.transform.eulerAngles, 0.5f);

		// The integer Random.Range excludes its upper bound, so any index it returns is valid.
		if (item && item.GetIntroClips.Length > 0)
		{
			AudioClip clip = item.GetIntroClips[UnityEngine.Random.Range(0, item.GetIntroClips.Length)];
			if (clip != null && narrator != null && item != null)
			{
				narrator.StartNarrator(clip, item.GetHabitat, item.GetCreatureName, 2.0f);
			}
		}

		// The callback runs as soon as narration is started, not after it ends.
		if (finishedCallback != null)
		{
			finishedCallback();
		}
	}
}
