/*
 * Stores the key, category and item in protected fields for subclasses and renames the GameObject
 * after the key. The texture and unlock flag are not used at this level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BaseSceneNavigationItem : MonoBehaviour
{
	public Action<string, CollectibleCategory, CollectibleItem> InteractionCompleted;

	protected string key;
	protected CollectibleCategory category;
	protected CollectibleItem item;
	
	public virtual void Initialize(string key, CollectibleCategory category, CollectibleItem item, Texture texture, bool Unlocked)
	{
		this.key = key;
		this.category = category;
		this.item = item;
		gameObject.name = "Navigation_" + key;
	}
}
