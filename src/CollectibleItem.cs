using System;
using UnityEngine;

/// <summary>
/// One collectible card, loaded from Resources "Collectibles/Items/". Its unlocked state is kept in
/// PlayerPrefs under the item's name.
/// </summary>
public class CollectibleItem : ScriptableObject
{
    [SerializeField] private int cardNumber;
    [SerializeField] private Era era;
    [SerializeField] private bool isARCard;
    [SerializeField] private bool isEraImage;
    [SerializeField] private Texture2D image;
    [SerializeField] private bool primarySnapTarget;
    [SerializeField] private AudioClip[] introClips;
    [SerializeField] private string habitat;
    [SerializeField] private string creatureName;

    /// <summary>
    /// Used by Unity and Resources when the asset is loaded.
    /// </summary>
    public CollectibleItem()
    {
    }

    /// <summary>
    /// Makes a card at runtime, such as the era image cards of the AR card timeline.
    /// </summary>
    public CollectibleItem(bool isEraImage, bool isARCard, Texture2D image)
    {
        this.isEraImage = isEraImage;
        this.isARCard = isARCard;
        this.image = image;
        introClips = new AudioClip[0];
    }

    public int GetCardNumber => cardNumber;
    public Era GetEra => era;
    public bool GetIsARCard => isARCard;
    public bool IsEraImage => isEraImage;
    public Texture2D GetImage => image;
    /// <summary>
    /// The card image's name; the AR card views are matched by it.
    /// </summary>
    public string GetImageResourceName => image != null ? image.name : string.Empty;
    /// <summary>
    /// The AR card timeline opens on the first card that has this set.
    /// </summary>
    public bool GetPrimarySnapTarget => primarySnapTarget;
    public AudioClip[] GetIntroClips => introClips;
    public string GetHabitat => habitat;
    public string GetCreatureName => creatureName;

    /// <summary>
    /// The first loaded category whose Collectibles hold this item, or null.
    /// </summary>
    public CollectibleCategory GetCategory
    {
        get
        {
            CollectibleCategory[] categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/");
            return Array.Find(categories, category => category.Collectibles.Contains(this));
        }
    }

    /// <summary>
    /// Stored as 1 or 0, so an unlocked card stays unlocked across app launches.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            return PlayerPrefs.GetInt(name, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(name, value ? 1 : 0);
        }
    }
}
