/*
 * Scrolls a parent NGUI scroll view so that a chosen child of this object lands at the panel's
 * center, or near its top edge, either by springing the panel or by moving it at once. Awake looks
 * up a UIGrid and the parent UIScrollView through CacheCurrentScrollview, which registers this
 * component on the scroll view and routes its drag-finished events, and its scrollbars' events, to
 * OnDragFinished. Recenter, RecenterOnClosestToCenter and SelectClosestToCenter share one search:
 * they take the active child nearest the panel center after that center is shifted by the
 * remaining momentum. When the current touch has dragged past nextPageThreshold, they step to a
 * neighbouring child instead. CenterOn clamps the target so the panel settles inside the content
 * bounds, starts a SpringPanel and reports the result through onCenter.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class TinyCenterOnChild : MonoBehaviour
{
    #region Variables

	/// <summary>
	/// Passed to SpringPanel.Begin as the strength of each spring that CenterOn starts.
	/// </summary>
	public float springStrength = 8f;
	/// <summary>
	/// Drag distance along the scroll axis beyond which the search moves one child past the nearest
	/// one. Zero turns paging off, and OnValidate keeps the value non-negative.
	/// </summary>
	public float nextPageThreshold = 0f;
	/// <summary>
	/// Added to the y of the clamped top point when a vertical target lies above the highest
	/// reachable center.
	/// </summary>
	public float topSettleOffset = 0f;
	/// <summary>
	/// Added to the y of the clamped bottom point when a vertical target lies below the lowest
	/// reachable center.
	/// </summary>
	public float botSettleOffset = 0f;
	/// <summary>
	/// Selects left/right clamping through GetMaxHorizontalCenterPoints in CenterOn and
	/// InstaCenterOn, instead of the top/bottom clamping.
	/// </summary>
	public bool isHorizontalSV = false;
	/// <summary>
	/// Added to the x of the clamped left point when a horizontal target lies left of the leftmost
	/// reachable center.
	/// </summary>
	public float leftSettleOffset = 0f;
	/// <summary>
	/// Added to the x of the clamped right point when a horizontal target lies right of the
	/// rightmost reachable center.
	/// </summary>
	public float rightSettleOffset = 0f;

	/// <summary>
	/// Attached to every SpringPanel that CenterOn starts.
	/// </summary>
	public SpringPanel.OnFinished onFinished;
	/// <summary>
	/// Invoked at the end of CenterOn and InstaCenterOn with the centered object, or with null when
	/// there is no target or no panel.
	/// </summary>
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	/// <summary>
	/// Last child centered. The paging step acts only while the nearest child is still this object,
	/// so a drag must start from a centered child to flip to the next one.
	/// </summary>
	GameObject mCenteredObject;

	/// <summary>
	/// When present, its GetChildList order replaces the plain transform child order in the
	/// searches.
	/// </summary>
	UIGrid grid;

	public bool UseSelectClosestToCenter = false;
	/// <summary>
	/// When true, the end of each drag runs RecenterOnClosestToCenter.
	/// </summary>
	public bool CenterOnClosestWhenDragFinished = false;
	/// <summary>
	/// Recenter measures from the midpoint of the panel's top edge instead of its center, and
	/// CenterOn shifts the target so it ends near the top.
	/// </summary>
	public bool CenterOnPanelTop = false;
	/// <summary>
	/// Subtracted from the target's y, together with topPadding, when CenterOnPanelTop is set.
	/// </summary>
	public float CenterOnPanelTopPadding = 0.0f;
    /// <summary>
    /// Panel world corners from the most recent center calculation, in NGUI order: bottom-left,
    /// top-left, top-right, bottom-right.
    /// </summary>
    private Vector3[] corners;

	/// <summary>
	/// Button last run by SelectClosestToCenter, so repeated calls with the same nearest child run
	/// it only once.
	/// </summary>
	private TinyButton lastSelectedButton = null;

    #endregion Variables

    #region Properties


    /// <summary>
    /// Game object centered on by this script. Available only after the drag has started.
    /// </summary>
    public GameObject centeredObject { get { return mCenteredObject; } }

    #endregion Properties


    #region Setup


    /// <summary>
    /// Looks for the grid on this object first, then in its children, and then binds to the scroll
    /// view. If no scroll view is found, the component disables itself.
    /// </summary>
    void Awake()
	{
		grid = GetComponent<UIGrid>();
		if(grid == null) grid = GetComponentInChildren<UIGrid>();

		CacheCurrentScrollview();
	}

	void Start()
	{
        
	}

	/// <summary>
	/// Awake runs before the first OnEnable, so the scroll view is already cached here; this
	/// restores the registration that OnDisable cleared.
	/// </summary>
	void OnEnable()
	{
		if(mScrollView)
		{
			mScrollView.tinyCenterOnChild = this;
		}
	}

	void OnDisable()
	{
		if(mScrollView)
		{
			mScrollView.tinyCenterOnChild = null;
		}
	}

	/// <summary>
	/// Called by the scroll view and both scrollbars when a drag ends. It does nothing while the
	/// component is disabled or the option is off.
	/// </summary>
	void OnDragFinished ()
	{
		if(CenterOnClosestWhenDragFinished && enabled)
		{
			RecenterOnClosestToCenter ();
		}
	}

	/// <summary>
	/// Keeps the threshold non-negative, so the comparisons against +threshold and -threshold in
	/// the searches stay meaningful.
	/// </summary>
	void OnValidate ()
	{
		nextPageThreshold = Mathf.Abs(nextPageThreshold);
	}

	/// <summary>
	/// Does work only while no scroll view is cached, so the drag handlers are added once per
	/// lookup. Every recenter and CenterOn entry point calls this first.
	/// </summary>
	public void CacheCurrentScrollview()
	{
		if(mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			
			if(mScrollView)
			{
				mScrollView.tinyCenterOnChild = this;
				mScrollView.onDragFinished += OnDragFinished;
			}

			if (mScrollView.horizontalScrollBar != null)
			{
				mScrollView.horizontalScrollBar.onDragFinished += OnDragFinished;
			}

			if (mScrollView.verticalScrollBar != null)
			{
				mScrollView.verticalScrollBar.onDragFinished += OnDragFinished;
			}

			if(mScrollView)
			{
				mScrollView.tinyCenterOnChild = this;
			}
		}
    }
    #endregion Setup

    #region Recenter


	// First active child from index onwards in steps of step, or null when none is left.
	private Transform FindActiveChild(List<Transform> childList, int index, int step)
	{
		int count = childList != null ? childList.Count : transform.childCount;
		for(; index >= 0 && index < count; index += step)
		{
			Transform t = childList != null ? childList[index] : transform.GetChild(index);
			if(t.gameObject.activeInHierarchy) return t;
		}
		return null;
	}

    /// <summary>
    /// Picks the nearest active child, applies paging through FindActiveChild so hidden children
    /// are skipped, then springs to the choice. The context menu entry lets it run from the
    /// inspector.
    /// </summary>
    [ContextMenu("Execute")]
	public void Recenter ()
	{
		CacheCurrentScrollview();

		if(mScrollView.panel == null) return;

		Transform myTransform = transform;

		if(myTransform.childCount == 0) return;

		// Calculate the panel's center in world coordinates
		corners = mScrollView.panel.worldCorners;
		// Corners 0 and 2 are opposite corners, so their midpoint is the panel center. Corners 1
		// and 2 span the top edge, so their midpoint is the top center.
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		if(CenterOnPanelTop)
		{
			panelCenter = (corners[1] + corners[2]) * 0.5f;
		}

		// Offset this value by the momentum
		Vector3 pickingPoint = panelCenter;
		// SpringDampen yields the distance the remaining momentum would still carry the list; one
		// hundredth of it is subtracted so the pick anticipates the coast. Example: a remaining
		// motion of 500 moves the pick point by 5.
		if (mScrollView.currentMomentum.x != 0 || mScrollView.currentMomentum.y != 0 || mScrollView.currentMomentum.z != 0)
		{
			Vector3 momentum = mScrollView.currentMomentum * mScrollView.momentumAmount;
			Vector3 totalMotion = NGUIMath.SpringDampen(ref momentum, 9f, 2f);
			pickingPoint -= totalMotion * 0.01f;
		}

		// Starting at MaxValue lets the first active child win. The strict comparison keeps the
		// earlier child on ties.
		float min = float.MaxValue;
		Transform closest = null;
		// Index in the full list, inactive children included, which is what FindActiveChild steps
		// from.
		int closestCenteredIndex = 0;
		// Counts only active children, so it is the position among visible items; the neighbour
		// lookups below step through the full list from closestCenteredIndex, skipping hidden
		// children.
		int activeCenteredIndex = 0; // different than normal index when you have gameobjects you are not activating
		List<Transform> childList = null;
		if(grid != null)
		{
			childList = grid.GetChildList();
			int activeIndex = 0;
			for(int i = 0, imax = childList.Count; i < imax; ++i) 
			{
				Transform t = childList[i];
				if(!t.gameObject.activeInHierarchy) continue;
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
					closestCenteredIndex = i;
					activeCenteredIndex = activeIndex;
				}
				activeIndex++;
			}
		} else
		{
			int activeIndex = 0;
			for (int i = 0, imax = myTransform.childCount; i < imax; ++i)
			{
				Transform t = myTransform.GetChild(i);
				if(!t.gameObject.activeInHierarchy) continue;
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
					closestCenteredIndex = i;
					activeCenteredIndex = activeIndex;
				}
				activeIndex++;
			}
		}

		// Paging needs a positive threshold and a touch in progress, as when this runs from a drag
		// end.
		if(nextPageThreshold > 0.0f && UICamera.currentTouch != null)
		{
			if(mCenteredObject != null && mCenteredObject.transform == (childList != null ? childList[closestCenteredIndex] : myTransform.GetChild(closestCenteredIndex)))
			{
				// Calculate the total delta
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				Vector3 totalDeltaLocal = (Vector3)totalDelta;
				// Rotating the screen delta by this object's rotation measures the drag along the
				// content's own axes.
				totalDeltaLocal = transform.rotation * totalDeltaLocal;

				float delta = 0.0f;
				switch(mScrollView.movement)
				{
					case UIScrollView.Movement.Horizontal: { delta = totalDeltaLocal.x; break; }
					case UIScrollView.Movement.Vertical: { delta = totalDeltaLocal.y; break; }
					// Magnitude is never negative, so for free movement only the backward branch
					// below can fire.
					default: { delta = totalDeltaLocal.magnitude; break; }
				}
				
				if(Mathf.Abs(delta) > nextPageThreshold)
				{
					// A positive drag moves to the previous active child. Example: active A, B, C,
					// nearest B, delta 40, threshold 30 gives A. At the first active child, it
					// stays put without UIWrapContent and wraps to the last active child with it.
					if(delta > nextPageThreshold) 
					{
						if(childList != null)
						{
							if(activeCenteredIndex > 0)
							{
								closest = FindActiveChild(childList, closestCenteredIndex-1, -1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? FindActiveChild(childList, 0, 1) : FindActiveChild(childList, childList.Count-1, -1);
							}
						}else
						{
							if(activeCenteredIndex > 0)
							{
								closest = FindActiveChild(null, closestCenteredIndex-1, -1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? FindActiveChild(null, 0, 1) : FindActiveChild(null, myTransform.childCount-1, -1);
							}
						}
					}else if(delta < -nextPageThreshold) 
					{
						if(childList != null)
						{
							if(FindActiveChild(childList, closestCenteredIndex+1, 1) != null)
							{
								closest = FindActiveChild(childList, closestCenteredIndex+1, 1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? FindActiveChild(childList, childList.Count-1, -1) : FindActiveChild(childList, 0, 1);
							}
						}else
						{
							if(FindActiveChild(null, closestCenteredIndex+1, 1) != null)
							{
								closest = FindActiveChild(null, closestCenteredIndex+1, 1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? FindActiveChild(null, myTransform.childCount-1, -1) : FindActiveChild(null, 0, 1);
							}
						}
					}
				}
			}
		}

		// Centers on the true panel center, not the momentum-shifted point; momentum only affects
		// which child is chosen.
		CenterOn(closest, panelCenter);
	}

	/// <summary>
	/// Same nearest-child search and paging as Recenter, always measured from the plain panel
	/// center, with neighbours taken by direct index. After starting the spring, it runs the
	/// TinyButton found on or under the chosen child.
	/// </summary>
	public void RecenterOnClosestToCenter()
	{
		CacheCurrentScrollview();

		if(mScrollView.panel == null) return;

		Transform myTransform = transform;

		if(myTransform.childCount == 0) return;

		// Calculate the panel's center in world coordinates
		corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

		// Offset this value by the momentum
		Vector3 pickingPoint = panelCenter;
		if (mScrollView.currentMomentum.x != 0 || mScrollView.currentMomentum.y != 0 || mScrollView.currentMomentum.z != 0)
		{
			Vector3 momentum = mScrollView.currentMomentum * mScrollView.momentumAmount;
			Vector3 totalMotion = NGUIMath.SpringDampen(ref momentum, 9f, 2f);
			pickingPoint -= totalMotion * 0.01f;
		}

		float min = float.MaxValue;
		Transform closest = null;
		int closestCenteredIndex = 0;
		int activeCenteredIndex = 0; // different than normal index when you have gameobjects you are not activating
		List<Transform> childList = null;
		if(grid != null)
		{
			childList = grid.GetChildList();
			int activeIndex = 0;
			for(int i = 0, imax = childList.Count; i < imax; ++i) 
			{
				Transform t = childList[i];
				if(!t.gameObject.activeInHierarchy) continue;
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
				
				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
					closestCenteredIndex = i;
					activeCenteredIndex = activeIndex;
				}
				activeIndex++;
			}
		} else
		{
			int activeIndex = 0;
			for (int i = 0, imax = myTransform.childCount; i < imax; ++i)
			{
				Transform t = myTransform.GetChild(i);
				if(!t.gameObject.activeInHierarchy) continue;
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
				
				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
					closestCenteredIndex = i;
					activeCenteredIndex = activeIndex;
				}
				activeIndex++;
			}
		}
        
		if(nextPageThreshold > 0.0f && UICamera.currentTouch != null)
		{
			if(mCenteredObject != null && mCenteredObject.transform == (childList != null ? childList[closestCenteredIndex] : myTransform.GetChild(closestCenteredIndex)))
			{
				// Calculate the total delta
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				Vector3 totalDeltaLocal = (Vector3)totalDelta;
				totalDeltaLocal = transform.rotation * totalDeltaLocal;
				
				float delta = 0.0f;
				switch(mScrollView.movement)
				{
					case UIScrollView.Movement.Horizontal: { delta = totalDeltaLocal.x; break; }
					case UIScrollView.Movement.Vertical: { delta = totalDeltaLocal.y; break; }
					default: { delta = totalDeltaLocal.magnitude; break; }
				}
				
				if(Mathf.Abs(delta) > nextPageThreshold)
				{
					if(delta > nextPageThreshold) 
					{
						if(childList != null)
						{
							if(activeCenteredIndex > 0)
							{
								closest = childList[activeCenteredIndex-1];
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? childList[0] : childList[childList.Count-1];
							}
						}else
						{
							if(activeCenteredIndex > 0)
							{
								closest = myTransform.GetChild(activeCenteredIndex-1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? myTransform.GetChild(0) : myTransform.GetChild(myTransform.childCount-1);
							}
						}
					}else if(delta < -nextPageThreshold) 
					{
						if(childList != null)
						{
							if(activeCenteredIndex < childList.Count-1)
							{
								closest = childList[activeCenteredIndex+1];
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? childList[childList.Count-1] : childList[0];
							}
						}else
						{
							if(activeCenteredIndex < myTransform.childCount-1)
							{
								closest = myTransform.GetChild(activeCenteredIndex+1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? myTransform.GetChild(myTransform.childCount-1) : myTransform.GetChild(0);
							}
						}
					}
				}
			}
		}

		CenterOn(closest, panelCenter);

		// Runs the button on every call, even when the same child was chosen before.
		if (closest != null) {
			var button = closest.GetComponentInChildren<TinyButton>();
			if (button != null) {
				button.RunButtonCode();
			}
		}
	}

	/// <summary>
	/// Chooses a child the same way but never moves the panel. It only runs the chosen child's
	/// button, and only when that button differs from the last one run.
	/// </summary>
	public void SelectClosestToCenter()
	{
		CacheCurrentScrollview();

		if(mScrollView.panel == null) return;

		Transform myTransform = transform;

		if(myTransform.childCount == 0) return;

		// Calculate the panel's center in world coordinates
		corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

		// Offset this value by the momentum
		Vector3 pickingPoint = panelCenter;
		if (mScrollView.currentMomentum.x != 0 || mScrollView.currentMomentum.y != 0 || mScrollView.currentMomentum.z != 0)
		{
			Vector3 momentum = mScrollView.currentMomentum * mScrollView.momentumAmount;
			Vector3 totalMotion = NGUIMath.SpringDampen(ref momentum, 9f, 2f);
			pickingPoint -= totalMotion * 0.01f;
		}

		float min = float.MaxValue;
		Transform closest = null;
		int closestCenteredIndex = 0;
		int activeCenteredIndex = 0; // different than normal index when you have gameobjects you are not activating
		List<Transform> childList = null;
		if(grid != null)
		{
			childList = grid.GetChildList();
			int activeIndex = 0;
			for(int i = 0, imax = childList.Count; i < imax; ++i) 
			{
				Transform t = childList[i];
				if(!t.gameObject.activeInHierarchy) continue;
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
				
				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
					closestCenteredIndex = i;
					activeCenteredIndex = activeIndex;
				}
				activeIndex++;
			}
		} else
		{
			int activeIndex = 0;
			for (int i = 0, imax = myTransform.childCount; i < imax; ++i)
			{
				Transform t = myTransform.GetChild(i);
				if(!t.gameObject.activeInHierarchy) continue;
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
				
				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
					closestCenteredIndex = i;
					activeCenteredIndex = activeIndex;
				}
				activeIndex++;
			}
		}
        
		if(nextPageThreshold > 0.0f && UICamera.currentTouch != null)
		{
			if(mCenteredObject != null && mCenteredObject.transform == (childList != null ? childList[closestCenteredIndex] : myTransform.GetChild(closestCenteredIndex)))
			{
				// Calculate the total delta
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				Vector3 totalDeltaLocal = (Vector3)totalDelta;
				totalDeltaLocal = transform.rotation * totalDeltaLocal;
				
				float delta = 0.0f;
				switch(mScrollView.movement)
				{
					case UIScrollView.Movement.Horizontal: { delta = totalDeltaLocal.x; break; }
					case UIScrollView.Movement.Vertical: { delta = totalDeltaLocal.y; break; }
					default: { delta = totalDeltaLocal.magnitude; break; }
				}
				
				if(Mathf.Abs(delta) > nextPageThreshold)
				{
					if(delta > nextPageThreshold) 
					{
						if(childList != null)
						{
							if(activeCenteredIndex > 0)
							{
								closest = childList[activeCenteredIndex-1];
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? childList[0] : childList[childList.Count-1];
							}
						}else
						{
							if(activeCenteredIndex > 0)
							{
								closest = myTransform.GetChild(activeCenteredIndex-1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? myTransform.GetChild(0) : myTransform.GetChild(myTransform.childCount-1);
							}
						}
					}else if(delta < -nextPageThreshold) 
					{
						if(childList != null)
						{
							if(activeCenteredIndex < childList.Count-1)
							{
								closest = childList[activeCenteredIndex+1];
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? childList[childList.Count-1] : childList[0];
							}
						}else
						{
							if(activeCenteredIndex < myTransform.childCount-1)
							{
								closest = myTransform.GetChild(activeCenteredIndex+1);
							}else
							{
								closest = (GetComponent<UIWrapContent>() == null) ? myTransform.GetChild(myTransform.childCount-1) : myTransform.GetChild(0);
							}
						}
					}
				}
			}
		}

		if (closest != null) {
			var button = closest.GetComponentInChildren<TinyButton>();
			// The comparison with lastSelectedButton stops repeated calls with an unchanged
			// nearest child from running the button again.
			if (button != null && lastSelectedButton != button) {
				lastSelectedButton = button;
				button.RunButtonCode();
			}
		}
	}

	/// <summary>
	/// Without a target, it uses alternateTargetPos. If both are absent, it returns without calling
	/// onCenter. A position target leaves mCenteredObject null.
	/// </summary>
	void CenterOn (Transform target, Vector3 panelCenter,float topPadding = 0.0f,Vector3? alternateTargetPos = null)
	{
		CacheCurrentScrollview();

		if(target == null )
		{
			if(alternateTargetPos == null)
			{
				return;
			}
		}
		Vector3 targetPos = target != null ? target.position : alternateTargetPos.Value;

		if(mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			mCenteredObject = target != null ? target.gameObject : null;
			
			if(CenterOnPanelTop)
			{
				// Only the y of the top-left corner is used, as the height of the top edge.
				Vector2 topCenter = mScrollView.panel.worldCorners[1];
				float topDiff = topCenter.y - panelCenter.y;
				// Lowering the target by the center-to-top distance makes centering that point
				// lift the real target to the top edge. Example with unit scale: center y 0, top y
				// 2, target y 1 is treated as -1, so the content rises 1 and the target reaches y
				// 2.
				targetPos.y -= (topDiff + CenterOnPanelTopPadding + topPadding );
			}
			
			Vector3 cp;

			if(!isHorizontalSV)
			{
				Bounds bounds;
				Vector2 topBound = new Vector2();
				Vector2 botBound = new Vector2();
				
				// The returned points are the highest and lowest world positions the panel center
				// can reach inside the content. Targets beyond them are replaced, so the panel
				// never springs past the content ends.
				GetMaxVerticleCenterPoints(out bounds,out topBound,out botBound );
								
				if(targetPos.y > topBound.y )
				{
					cp = panelTrans.InverseTransformPoint( new Vector2(topBound.x,topBound.y +topSettleOffset));
				}else if(targetPos.y < botBound.y )
				{
					cp = panelTrans.InverseTransformPoint( new Vector2(botBound.x,botBound.y +botSettleOffset));
				}else
				{
					cp = panelTrans.InverseTransformPoint( targetPos);
				}
			}else
			{
				Bounds bounds;
				Vector2 leftBound = new Vector2();
				Vector2 rightBound = new Vector2();
				
				GetMaxHorizontalCenterPoints(out bounds,out leftBound,out rightBound );
				
				if(targetPos.x < leftBound.x )
				{
					cp = panelTrans.InverseTransformPoint( new Vector2(leftBound.x + leftSettleOffset,leftBound.y));
				}else if(targetPos.x > rightBound.x )
				{
					cp = panelTrans.InverseTransformPoint( new Vector2(rightBound.x + rightSettleOffset,rightBound.y));
				}else
				{
					cp = panelTrans.InverseTransformPoint(targetPos);
				}
			}
			// Both points are expressed in the panel's local space, so v is the local offset
			// between the target and the center.
			Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
			
			// Calculate the offset and restrict it to just horizontal or vertical movement
			Vector3 v = cp - cc;
			if (!mScrollView.canMoveHorizontally) v.x = 0f;
			if (!mScrollView.canMoveVertically) v.y = 0f;
			// Removes motion on axes the scroll view cannot scroll; z is always dropped.
			v.z = 0f;
			
			// Spring the panel to this calculated position
			SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - v, springStrength).onFinished = onFinished;
			}

		else
		{
			// Without a panel, the centered object is cleared, but onCenter still fires with null.
			mCenteredObject = null;
		}

		if(onCenter != null) onCenter(mCenteredObject);
	}
    /// <summary>
    /// Uses the same clamping as CenterOn, without the top-edge option, but moves the panel at
    /// once. It adds the same shift to clipOffset so the clipped area stays fixed while the content
    /// moves.
    /// </summary>
    void InstaCenterOn (Transform target, Vector3 panelCenter)
    {
        CacheCurrentScrollview();

        // Figure out the difference between the chosen child and the panel's center in local coordinates
        if(target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform panelTrans = mScrollView.panel.cachedTransform;
            mCenteredObject = target.gameObject;
            
            Vector3 targetPos;

            if(!isHorizontalSV)
            {
                Bounds bounds;
                Vector2 topBound = new Vector2();
                Vector2 botBound = new Vector2();
                
                GetMaxVerticleCenterPoints(out bounds,out topBound,out botBound );
                
                
                if(target.position.y > topBound.y )
                {
                    targetPos = panelTrans.InverseTransformPoint( new Vector2(topBound.x,topBound.y +topSettleOffset));
                }else if(target.position.y < botBound.y )
                {
                    targetPos = panelTrans.InverseTransformPoint( new Vector2(botBound.x,botBound.y +botSettleOffset));
                }else
                {
                    targetPos = panelTrans.InverseTransformPoint( target.position);
                }
            }else
            {
                Bounds bounds;
                Vector2 leftBound = new Vector2();
                Vector2 rightBound = new Vector2();
                
                GetMaxHorizontalCenterPoints(out bounds,out leftBound,out rightBound );
                
                if(target.position.x < leftBound.x )
                {
                    targetPos = panelTrans.InverseTransformPoint( new Vector2(leftBound.x + leftSettleOffset,leftBound.y));
                }else if(target.position.x > rightBound.x )
                {
                    targetPos = panelTrans.InverseTransformPoint( new Vector2(rightBound.x + rightSettleOffset,rightBound.y));
                }else
                {
                    targetPos = panelTrans.InverseTransformPoint(target.position);
                }
            }
            Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
            
            Vector3 v = targetPos - cc;
            if (!mScrollView.canMoveHorizontally) v.x = 0f;
            if (!mScrollView.canMoveVertically) v.y = 0f;
            v.z = 0f;
            
            //Set the new value
            panelTrans.localPosition -= v;
            Vector4 newClipOffset = mScrollView.panel.clipOffset ;
            newClipOffset.x += v.x;
            newClipOffset.y += v.y;

            mScrollView.panel.clipOffset = newClipOffset;
            }
        else
        {
            mCenteredObject = null;
        }
        
        if (onCenter != null) onCenter(mCenteredObject);
    }

    /// <summary>
    /// Always passes the true panel center. The top-edge shift, when enabled, is applied inside the
    /// private CenterOn.
    /// </summary>
    public void CenterOn(Transform target, float topPadding = 0.0f)
	{
		CacheCurrentScrollview();

		if(mScrollView != null && mScrollView.panel != null)
		{
			corners = mScrollView.panel.worldCorners;
			
			// Calculate the panel's center in world coordinates
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			
			CenterOn(target,panelCenter,topPadding);
		}
	}
	/// <summary>
	/// Centers on a world position rather than a child, so centeredObject becomes null.
	/// </summary>
	public void CenterOn(Vector3 target, float topPadding = 0.0f)
	{
		CacheCurrentScrollview();
		
		if(mScrollView != null && mScrollView.panel != null)
		{
			corners = mScrollView.panel.worldCorners;
			
			// Calculate the panel's center in world coordinates
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			
			CenterOn(null,panelCenter,topPadding,target);
		}
	}
	public void InstaCenterOn(Transform target)
	{
		CacheCurrentScrollview();
		
		if(mScrollView != null && mScrollView.panel != null)
		{
			corners = mScrollView.panel.worldCorners;
			
            // Calculate the panel's center in world coordinates
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			
			InstaCenterOn(target,panelCenter);
		}
	}


	/// <summary>
	/// Converts the content bounds to world space and insets them by half the panel size. Example:
	/// content y from -10 to 10 and panel height 4 give top y 8 and bottom y -8. Both points take x
	/// from the left edge plus half the width.
	/// </summary>
	public void GetMaxVerticleCenterPoints(out Bounds scrollViewBounds, out Vector2 topMaxCenterPoint, out Vector2 bottomMaxCenterPoint)
	{
		scrollViewBounds =  mScrollView.bounds;
		scrollViewBounds =  mScrollView.transform.TransformBounds(scrollViewBounds); 
		Vector3[] corners = mScrollView.panel.worldCorners;
		
		float panelWidth = Mathf.Abs(corners[0].x-corners[3].x);
		float panelHeight = Mathf.Abs(corners[1].y-corners[3].y); 
		
		Vector2 halfPanelSize = new Vector2(panelWidth/2,panelHeight/2);
		
		topMaxCenterPoint = new Vector3(scrollViewBounds.min.x+halfPanelSize.x,scrollViewBounds.max.y-halfPanelSize.y,0);
		bottomMaxCenterPoint = new Vector3(scrollViewBounds.min.x+halfPanelSize.x,scrollViewBounds.min.y+halfPanelSize.y,0);
	}
	
	/// <summary>
	/// Insets the content bounds horizontally. Example: content x from 0 to 20 and panel width 6
	/// give left x 3 and right x 17. The y values come from the top and bottom insets respectively.
	/// </summary>
	public void GetMaxHorizontalCenterPoints(out Bounds scrollViewBounds, out Vector2 leftMaxCenterPoint, out Vector2 rightMaxCenterPoint)
	{
		scrollViewBounds =  mScrollView.bounds;
		scrollViewBounds =  mScrollView.transform.TransformBounds(scrollViewBounds); 
		
		Vector3[] corners = mScrollView.panel.worldCorners;
		
		float panelWidth = Mathf.Abs(corners[0].x-corners[3].x);
		float panelHeight = Mathf.Abs(corners[1].y-corners[3].y); 
		
		Vector2 halfPanelSize = new Vector2(panelWidth/2,panelHeight/2);
		
		leftMaxCenterPoint = new Vector3(scrollViewBounds.min.x+halfPanelSize.x,scrollViewBounds.max.y-halfPanelSize.y,0);
		rightMaxCenterPoint = new Vector3(scrollViewBounds.max.x-halfPanelSize.x,scrollViewBounds.min.y+halfPanelSize.y,0);
	}
    #endregion Recenter


    #region Nested Classes


    /// <summary>
    /// Signature of onCenter; receives the centered object or null.
    /// </summary>
    public delegate void OnCenterCallback (GameObject centeredObject);


    #endregion Nested Classes
} // class TinyCenterOnChild
