using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Horizontal paging by flick. A drag that starts with OnPointerDown moves the pages with the
/// finger; on release they settle on the nearest page, or the next one when flicked. Offset is
/// the position of the row of pages: 0 on the first page, -page * pageWidth on a later one.
/// </summary>
public class FlickCtl
{
	/// <summary>Width of the screen in page units, for turning viewport moves into offsets.</summary>
	const float SCREEN_WIDTH = 640f;
	/// <summary>A drag shorter than this is a tap.</summary>
	const float MOVE_THRESHOLD = 10f;
	/// <summary>A release faster than this (units per second) turns the page.</summary>
	const float FLICK_SPEED = 600f;
	const float SETTLE_TIME = 0.25f;

	Camera camera;
	int maxPages;
	float pageWidth;

	bool dragging;
	Vector3 downPos;
	float downOffset;
	float lastX;
	float speed;
	bool settling;
	float settleFrom;
	float settleT;
	bool dirty;

	public int CurrentPage { get; private set; }
	public Vector3 Offset { get; private set; }
	/// <summary>How far the row is off the current page, in pages; above 0 shows the previous page.</summary>
	public float CurrentXOdd { get { return (Offset.x + CurrentPage * pageWidth) / pageWidth; } }
	/// <summary>True from a drag beyond a tap until the pages have settled again.</summary>
	public bool IsMoved { get; private set; }
	public bool DisableFlick { get; set; }

	public FlickCtl(Camera camera, int maxPages, IList pages, float pageWidth = 640)
	{
		this.camera = camera;
		this.maxPages = maxPages;
		this.pageWidth = pageWidth;
	}

	public void OnPointerDown(BaseEventData eventData)
	{
		if (DisableFlick || maxPages <= 1)
		{
			return;
		}
		dragging = true;
		settling = false;
		IsMoved = false;
		downPos = camera.ScreenToViewportPoint(Input.mousePosition);
		downOffset = lastX = Offset.x;
		speed = 0;
	}

	/// <summary>
	/// Stops a drag or a move and puts the pages back on the current page.
	/// </summary>
	public void Cancel()
	{
		dragging = settling = false;
		IsMoved = false;
		setOffset(-CurrentPage * pageWidth);
	}

	public void ChangeCurrentPage(int page)
	{
		ChangeCurrentPage(page, false);
	}

	public void ChangeCurrentPage(int page, bool immediate)
	{
		dragging = false;
		CurrentPage = Mathf.Clamp(page, 0, Mathf.Max(0, maxPages - 1));
		if (immediate)
		{
			settling = false;
			setOffset(-CurrentPage * pageWidth);
		}
		else
		{
			settle();
		}
	}

	/// <summary>
	/// Call every frame; true when Offset or CurrentPage changed.
	/// </summary>
	public bool Update()
	{
		if (dragging)
		{
			if (Input.touchCount > 0)
			{
				var pos = camera.ScreenToViewportPoint(Input.mousePosition);
				var dx = (pos.x - downPos.x) * SCREEN_WIDTH;
				if (Mathf.Abs(dx) > MOVE_THRESHOLD)
				{
					IsMoved = true;
				}
				if (IsMoved)
				{
					// The row cannot be pulled past the first or the last page.
					var x = Mathf.Clamp(downOffset + dx, -(maxPages - 1) * pageWidth, 0f);
					if (Time.deltaTime > 0)
					{
						speed = (x - lastX) / Time.deltaTime;
					}
					lastX = x;
					setOffset(x);
				}
			}
			else
			{
				dragging = false;
				if (IsMoved)
				{
					var page = Mathf.RoundToInt(-Offset.x / pageWidth);
					if (page == CurrentPage && Mathf.Abs(speed) > FLICK_SPEED)
					{
						page += speed < 0 ? 1 : -1;
					}
					CurrentPage = Mathf.Clamp(page, 0, maxPages - 1);
					settle();
				}
			}
		}
		else if (settling)
		{
			settleT = Mathf.Min(1f, settleT + Time.deltaTime / SETTLE_TIME);
			var to = -CurrentPage * pageWidth;
			setOffset(Mathf.Lerp(settleFrom, to, Mathf.Sin(settleT * Mathf.PI / 2)));
			if (settleT >= 1f)
			{
				settling = false;
				IsMoved = false;
			}
		}

		var changed = dirty;
		dirty = false;
		return changed;
	}

	void settle()
	{
		settling = true;
		IsMoved = true;
		settleFrom = Offset.x;
		settleT = 0;
	}

	void setOffset(float x)
	{
		Offset = new Vector3(x, 0f, 0f);
		dirty = true;
	}
}
