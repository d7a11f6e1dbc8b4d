using UnityEngine;

namespace UnityEngine.UI.Extensions  {
	/// <summary>
	/// Simple class that attaches to a scollrect to create a scolling smooth 
	/// to update as the scollrect's vertical normalized positionvalue moves gradually closer to a target
	/// as a result of the lerpTarget value being set.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	[AddComponentMenu("UI/Extensions/Vertical Scroll Lerp")]
	public class VerticalScrollLerp : MonoBehaviour
	{
		/// <summary>
		/// The scroll rect
		/// </summary>
		private ScrollRect scrollRect;
		/// <summary>
		/// The target value of the scrollRect's vertical normalized position.
		/// </summary>
		private float lerpTarget;
		/// <summary>
		/// If true the scrollRect's vertical normalized position will gradually move toward the target
		/// </summary>
		private bool canLerp;
		/// <summary>
		/// MoveToTop overwrites this, and Start resets it to defaultScrollSpeed.
		/// </summary>
		private float scrollSpeed;
		/// <summary>
		/// The speed of the scroll.
		/// </summary>
		private float defaultScrollSpeed = 7.5f;

		/// <summary>
		/// Called when the script is being loaded (before Start).
		/// </summary>
		void Awake()
		{
			scrollRect = gameObject.GetComponent<ScrollRect>();
		}
		
		/// <summary>
		/// Called when the script is first enabled.
		/// </summary>
		void Start()
		{
			scrollSpeed = defaultScrollSpeed;
		}
		
		/// <summary>
		/// Update is called every frame, if the MonoBehaviour is enabled.
		/// </summary>	
		void Update()
		{		
			if (canLerp)
			{
				//on each update slightly adjust the Scrollbar's position toward the target
				float oldValue = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
				float distance = Mathf.Abs(oldValue - lerpTarget);
				// Lerping by deltaTime * speed covers a fixed share of the remaining gap per
				// frame, so the motion eases out: at 60 fps and speed 7.5, about 12.5% per frame.
				scrollRect.verticalNormalizedPosition = Mathf.Lerp(oldValue, lerpTarget, Time.deltaTime * scrollSpeed);

				// distance is measured before this frame's step. Once it is under 0.01 the lerp
				// stops and manual scrolling is allowed again, leaving the last small gap as it
				// is.
				if (distance < 0.01f)
				{
					canLerp = false;
					scrollRect.vertical = true;
				}
			}
		}
		/// <summary>
		/// Moves to the top.
		/// </summary>
        /// <param name="speed">The speed of the scroll</param>
		public void MoveToTop(float speed = 7.5f)
		{
			scrollSpeed = speed;
			lerpTarget = 1;
			// 1 is the top of the content. Manual vertical scrolling stays blocked until Update
			// reaches the target.
			scrollRect.vertical = false;
			canLerp = true;
		}
	}
}
