/*
 * Builds the node graph after a scene load. Awake copies the serialized items onto their nodes. On
 * AfterSceneLoad, it gathers every NavigationNode, initializes each with the full list, and links
 * each pair closer than maxRange with nothing else between them. It then places the player at the
 * node whose item has the payload item's creature name and, after a second, starts that item's
 * narration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CYTELIX.SceneTransitions;


public class NavigationNodeLinker : MonoBehaviour, ITransitionEventListener
{
	[SerializeField]
	private NodeContainer[] nodeContainers;
	[SerializeField]
	private float maxRange = 100;

	private LayerMask mask;
	private NavigationMotionController navMotionController;

	private List<NavigationNode> navigationNodes;
	CollectibleCategory collectibleCategory;
	GetCollectibleItemFromNavigationNode CollectibleItemFromNavigationNode; // function pointer

	delegate void GetCollectibleItemFromNavigationNode(NavigationNode sender);

	public NodeContainer[] GetNodeItems => nodeContainers;

	private void Awake()
	{
		// The inverted mask keeps every layer except NavigationNode and Animals, so only other
		// geometry can block a link.
		mask = 1 << LayerMask.NameToLayer("NavigationNode") | 1 << LayerMask.NameToLayer("Animals");
		mask = ~mask;

		foreach (var nodeItem in nodeContainers)
		{
			if (nodeItem.Node == null)
			{
				continue;
			}
			// Runs in Awake, so items are set before each node's Start checks the lock state.
			nodeItem.Node.Item = nodeItem.Item;
		}
	}

	public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
	{
		if (type == SceneChangeEventType.AfterSceneLoad)
		{
			Initialize(transitionPayload);
		}
	}

	private void Initialize(BaseTransitionPayload transitionPayload)
	{
		collectibleCategory = transitionPayload.Category;

		navMotionController = FindObjectOfType<NavigationMotionController>();
		navMotionController.CurrentItem = transitionPayload.Item;
		// This same list is handed to every node as its set of others.
		navigationNodes = new List<NavigationNode>(FindObjectsOfType<NavigationNode>());
		CheckAvailablePaths();
		SpawnPlayerAtNode(transitionPayload);
	}

	private void CheckAvailablePaths()
	{
		foreach (NavigationNode node1 in navigationNodes)
		{
			node1.Initialize(navigationNodes);
			Vector3 pos1 = node1.transform.position;

			foreach (NavigationNode node2 in navigationNodes)
			{
				if (node1 == node2) continue;
				Vector3 pos2 = node2.transform.position;

				float dist = Vector3.Distance(pos1, pos2);
				// Pairs at maxRange or farther (default 100) are never linked.
				if (dist >= maxRange) continue;

				RaycastHit hit;
				Ray ray = new Ray(pos1, (pos2 - pos1).normalized);
				// Each direction is tested by its own cast from the source node, so A to B and B
				// to A are decided separately.
				if (Physics.Raycast(ray, out hit, dist, mask)) continue;

				node1.SetDirectionalLink(node2);
			}
		}
	}

	private void SpawnPlayerAtNode(BaseTransitionPayload transitionPayload)
	{
		// Without both a category and an item in the payload, the player is not placed and no
		// narration starts.
		if (!transitionPayload.Category) return;
		if (!transitionPayload.Item) return;

		int entryIndex = transitionPayload.Category.Collectibles.IndexOf(transitionPayload.Item);
		NavigationNode[] navigationNodes = FindObjectsOfType<NavigationNode>();
		string creatureName = transitionPayload.Item.GetCreatureName;
		// Matches on creature name; the first node found wins.
		NavigationNode spawnNode = Array.Find(navigationNodes, (NavigationNode node) => creatureName == node.Item.GetCreatureName);
		if (!spawnNode) return;

		navMotionController.CurrentNavigationNode = spawnNode;
		spawnNode.SpawnPlayerAtNode();
		// The spawn is announced as an arrival, just like the end of a trip.
		WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.NavigationNode_Completed, spawnNode.GetComponent<NavigationNode>());

		StartCoroutine(SpawnNarrator(transitionPayload, 1.0f));
	}

	private System.Collections.IEnumerator SpawnNarrator(BaseTransitionPayload transitionPayload, float delay)
	{
		yield return new WaitForSeconds(delay);

		AudioClip audioClip = null;
		// With no intro clips, audioClip stays null and is passed on as it is.
		if (transitionPayload.Item.GetIntroClips.Length > 0)
		{
			audioClip = transitionPayload.Item.GetIntroClips[UnityEngine.Random.Range(0, transitionPayload.Item.GetIntroClips.Length)];
		}

		Narrator narrator = FindObjectOfType<Narrator>();
		if (!narrator)
		{
			yield break;
		}
		narrator.StartNarrator(audioClip, transitionPayload.Item.GetHabitat, transitionPayload.Item.GetCreatureName, 2.0f);
	}
}
