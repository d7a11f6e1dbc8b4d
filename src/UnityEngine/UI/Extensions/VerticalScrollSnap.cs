using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions  {
	/// <summary>
	/// Simple class that applys snapping to a vertical scrollrect where the child elements are distributed vertically
	/// and when dragging, the rect will then snap to each child element
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	[AddComponentMenu("UI/Extensions/Vertical Scroll Snap")]
	public class VerticalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		/// <summary>
		/// Number of rows to display on startup
		/// </summary>
		private int rowCount = 1;
		/// <summary>
		/// Where to start?
		/// </summary>
        private int startPage = 1;
		/// <summary>
		/// The gridlayout sorter.
		/// </summary>
		private GridLayoutSorter gridLayoutSorter;
		/// <summary>
		/// The screen container.
		/// </summary>
		private Transform screenContainer;
		/// <summary>
		/// The fast swipe timer.
		/// </summary>
		private bool fastSwipeTimer = false;
		/// <summary>
		/// The fast swipe counter.
		/// </summary>
		private int fastSwipeCounter = 0;
		/// <summary>
		/// Target number of frames for fast swipe trigger
		/// </summary>
		private int fastSwipeTarget = 20;
		/// <summary>
		/// Size of the step.
		/// </summary>
		private float stepSize;	
		/// <summary>
		/// The scroll rect.
		/// </summary>
		private ScrollRect scrollRect;		
		/// <summary>
		/// The lerp target.
		/// </summary>
		private float lerpTarget;		
		/// <summary>
		/// The can lerp.
		/// </summary>
		private bool canLerp;
		/// <summary>
		/// Minimum normalized distance the screen needs to be dragged for fast swipe trigger
		/// </summary>		
		private float FastSwipeThreshold = 0.02f;
		/// <summary>
		/// Enable/Disable fast swipe
		/// </summary>
		private bool UseFastSwipe = true;
		/// <summary>
		/// The start position.
		/// </summary>
		private float startPosition;
		/// <summary>
		/// The current row.
		/// </summary>
		private int currentRow;
		/// <summary>
		/// The can drag.
		/// </summary>
		private bool canDrag = true;
		/// <summary>
		/// The speed of the scroll.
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
			gridLayoutSorter = gameObject.GetComponentInChildren<GridLayoutSorter>();
			scrollRect = gameObject.GetComponent<ScrollRect>();
			screenContainer = scrollRect.content;
		}
		
		/// <summary>
		/// Called when the script is first enabled.
		/// </summary>
		void Start()
		{
			// One child of the content is left out of the count. For example, 13 children with 4
			// items per row gives 12 / 4 = 3 rows.
			int childCount = screenContainer.childCount - 1;
			float calculatedrowCount = ((float)childCount / gridLayoutSorter.GetNumberOfItemsOnRow);
			rowCount = Mathf.CeilToInt(calculatedrowCount);			
			// Rows are spread evenly over 0..1, so with 3 rows the step is 0.5. With a single row
			// the step is infinite, which is why the row helpers return early when rowCount == 1.
			stepSize = 1f / (rowCount - 1);
			scrollSpeed = defaultScrollSpeed;
		}

		/// <summary>
		/// This function is called when the object becomes enabled and active.
		/// </summary>
        void OnEnable()
        {
            if (gameObject.activeInHierarchy)
            {
                // Coroutines cannot be started on an inactive object.
                StartCoroutine(HandleLayout());
            }
        }
        /// <summary>
        /// Handles the layout.
        /// </summary>
        private System.Collections.IEnumerator HandleLayout()
        {
            // Waits one frame so the layout can settle before the start row is applied.
            yield return null;            
            scrollRect.verticalNormalizedPosition = GetRowVerticalNormalizedPosition(startPage);
        }

        /// <summary>
        /// Gets the row verticale normalized position.
        /// </summary>
        /// <returns>The row verticale normalized position.</returns>
        /// <param name="PageIndex">Row index.</param>
        float GetRowVerticalNormalizedPosition(int PageIndex)
        {
            // Rows are 1-based and row 1 is the top. With 3 rows, row 1 maps to 1, row 2 to 0.5
            // and row 3 to 0.
            float position = 1;
            if (rowCount == 1)
            {
                return position;
            }
            else
            {
                PageIndex = Mathf.Clamp(PageIndex, 1, rowCount);
                position = (stepSize * PageIndex) - stepSize;
                position = System.Math.Abs(1 - position);
                return position;
            }
            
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
				scrollRect.verticalNormalizedPosition = Mathf.Lerp(oldValue, lerpTarget, Time.deltaTime * scrollSpeed);

				if (distance < 0.01f)
				{
					canLerp = false;
					scrollRect.vertical = true;
				}
			}
			
			// Counts frames since the drag began for the fast-swipe check, so the time window
			// depends on frame rate.
			if (fastSwipeTimer)
			{
				fastSwipeCounter++;
			}
		}

		/// <summary>
		/// Gets the current row.
		/// </summary>
		/// <returns>The current row.</returns>
		int GetCurrentRow()
		{
			int row = 1;
			if (rowCount == 1)
            {
                return row;
            }
            else
            {    
                // Inverse of GetRowVerticalNormalizedPosition. With 3 rows, position 0.3 gives 0.7
                // / 0.5 = 1.4, which rounds to 1, so row 2.
                float normalizedRow = Mathf.Clamp01(Mathf.Abs(1 - scrollRect.verticalNormalizedPosition));            
                float calculatedRow = (normalizedRow / stepSize);
                int rowNumber = Mathf.RoundToInt(calculatedRow);
                row = rowNumber + 1;
                return row;
            }
		}
		/// <summary>
		/// Moves to the previous row.
		/// </summary>
		void RowUp()
		{
			if (GetCurrentRow() > 0)
			{
				lerpTarget = GetRowVerticalNormalizedPosition(GetCurrentRow() - 1);
				scrollSpeed = defaultScrollSpeed;
				canLerp = true;
			}
		}
		/// <summary>
		/// Move to the next row
		/// </summary>
		void RowDown()
		{
			if (GetCurrentRow() < rowCount)
			{
				lerpTarget = GetRowVerticalNormalizedPosition(GetCurrentRow() + 1);
				scrollSpeed = defaultScrollSpeed;
				canLerp = true;
			}
		}
		/// <summary>
		/// Moves to caller specified row.
		/// </summary>
		/// <param name="row">row to move to.</param>
        /// <param name="speed">The speed of the scroll</param>
		public void MoveToRow(int row, float speed = 7.5f)
		{
			scrollSpeed = speed;
			// The row is clamped to 1..rowCount. Manual scrolling is disabled until Update
			// finishes the lerp.
			row = Mathf.Clamp(row, 1, rowCount);
			lerpTarget = GetRowVerticalNormalizedPosition(row);
			scrollRect.vertical = false;
			canLerp = true;
		}
		/// <summary>
		/// Raises the drag event.
		/// </summary>
		/// <param name="eventData">Data.</param>
		public void OnDrag(PointerEventData eventData)
		{
			// Drags are ignored while a programmatic snap has vertical scrolling switched off.
			if (!scrollRect.vertical) return;
			canLerp = false;
			// canDrag makes the first OnDrag of a gesture record the start state again, just as
			// OnBeginDrag does; OnEndDrag re-arms it.
			if (canDrag)
			{
				OnBeginDrag(eventData);
				canDrag = false;
			}
		}

		/// <summary>
		/// Raises the begin drag event.
		/// </summary>
		/// <param name="eventData">Data.</param>
		public void OnBeginDrag(PointerEventData eventData)
		{
			startPosition = scrollRect.verticalNormalizedPosition;
			fastSwipeCounter = 0;
			fastSwipeTimer = true;
			// The row under the view at drag start is the base for choosing the next row in
			// OnEndDrag.
			currentRow = GetCurrentRow();
		}

		/// <summary>
		/// Raises the end drag event.
		/// </summary>
		/// <param name="eventData">Data.</param>
		public void OnEndDrag(PointerEventData eventData)
		{

			canDrag = true;
			fastSwipeTimer = false;

			// A positive difference means the position fell, toward a later and lower row; a
			// negative one means it moved toward an earlier row.
			float difference = startPosition - scrollRect.verticalNormalizedPosition;
			float fastSwipRange = Mathf.Abs(difference);
			int nextRow = (difference < 0) ? currentRow - 1 : currentRow + 1;
            nextRow = Mathf.Clamp(nextRow, 1, rowCount);
			// movedToNext is false only when both the drag's start row and the target are row 1;
			// movedToPrevious is false only when both are the last row.
			bool movedToNext = !((currentRow == 1 && nextRow == 1));
			bool movedToPrevious = !((currentRow == rowCount && nextRow == rowCount));
			// Fast swipe means release within 20 frames and a move of more than 0.02 of the range.
			// It jumps a whole row however short the drag was.
			if (UseFastSwipe && (fastSwipeCounter <= fastSwipeTarget && fastSwipRange > FastSwipeThreshold))
			{
				if (difference < 0)
				{
					if (movedToNext)
					{
						MoveToRow(nextRow);
						return;
					}
				}
				else
				{
					if (movedToPrevious)
					{
						MoveToRow(nextRow);
						return;
					}
				}
			}
            // Otherwise the view snaps back to the nearest row. At the first or last row, no snap
            // is started.
            if(movedToNext && movedToPrevious)
            {
			    lerpTarget = GetRowVerticalNormalizedPosition(GetCurrentRow());
			    scrollRect.vertical = false;
			    canLerp = true;
            }
		}
	}
}
