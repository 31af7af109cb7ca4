/*
 * Shows a modal list of news items, building one CmpDevNewsEntry per available news definition
 * each time the popup is initialised. Init spawns the entries and marks the news as seen.
 * TransInCR stacks the entries vertically and resets the scroll view before the panel fades in.
 * Tick forwards frame time to every entry, and Cleanup releases them. The close button, the dim
 * (only between the end of fade-in and the start of fade-out) and the Escape key all close the
 * popup. The two buttons also go through ExitNews, which refreshes notifications first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	public class PopupDevNews : UIBase
	{
		[System.NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D closeButton_BoxCollider2D;
		[System.NonSerialized]
		public PopupDevNews PopupDevNews_PopupDevNews;
		[System.NonSerialized]
		public TinyButton Dim_TinyButton;
		[System.NonSerialized]
		public TinyButton closeButton_TinyButton;
		[System.NonSerialized]
		public Transform PopupDevNews_Transform;
		[System.NonSerialized]
		public Transform Dim_Transform;
		[System.NonSerialized]
		public Transform DevNewsContainer_Transform;
		[System.NonSerialized]
		public Transform Backing_Transform;
		[System.NonSerialized]
		public Transform RushContainerBackingInnerLight_Transform;
		[System.NonSerialized]
		public Transform RushContainerBackingInner_Transform;
		[System.NonSerialized]
		public Transform closeButton_Transform;
		[System.NonSerialized]
		public Transform closeButtonInner_Transform;
		[System.NonSerialized]
		public Transform exitIcon_Transform;
		[System.NonSerialized]
		public Transform NewsContainer_Transform;
		[System.NonSerialized]
		public Transform NewsScroll_Transform;
		[System.NonSerialized]
		public Transform NewsGrid_Transform;
		[System.NonSerialized]
		public UIPanel PopupDevNews_UIPanel;
		[System.NonSerialized]
		public UIPanel NewsScroll_UIPanel;
		[System.NonSerialized]
		public UIScrollView NewsScroll_UIScrollView;
		[System.NonSerialized]
		public UISprite Dim_UISprite;
		[System.NonSerialized]
		public UISprite Backing_UISprite;
		[System.NonSerialized]
		public UISprite RushContainerBackingInnerLight_UISprite;
		[System.NonSerialized]
		public UISprite RushContainerBackingInner_UISprite;
		[System.NonSerialized]
		public UISprite closeButton_UISprite;
		[System.NonSerialized]
		public UISprite closeButtonInner_UISprite;
		[System.NonSerialized]
		public UISprite exitIcon_UISprite;
		[System.NonSerialized]
		public UIWidget DevNewsContainer_UIWidget;
		[System.NonSerialized]
		public UIWidget NewsContainer_UIWidget;

		/// <summary>
		/// Overlay mask captured in Init and restored unchanged in TransOutCR.
		/// </summary>
		public OverlayElementType prevMask;

		private const float NEWS_ITEM_BUFFER = 30f;

		/// <summary>
		/// Entries owned by this popup. They are filled in Init, positioned in TransInCR, ticked in
		/// Tick and released in Cleanup.
		/// </summary>
		private List<CmpDevNewsEntry> _newsEntries = new List<CmpDevNewsEntry>();

		/// <summary>
		/// Receives each entry's assigned local position, in list order, every time TransInCR runs.
		/// </summary>
		public List<Vector3> pos = new List<Vector3>();

		public void Awake()
		{
			Dictionary<string, Component> components;
			InstaFinderUtils.Dic(gameObject, out components);
			InstaFinderUtils.Set<BoxCollider2D>(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", components);
			InstaFinderUtils.Set<PopupDevNews>(ref PopupDevNews_PopupDevNews, "PopupDevNews_PopupDevNews", components);
			InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton, "Dim_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref closeButton_TinyButton, "closeButton_TinyButton", components);
			InstaFinderUtils.Set<Transform>(ref PopupDevNews_Transform, "PopupDevNews_Transform", components);
			InstaFinderUtils.Set<Transform>(ref Dim_Transform, "Dim_Transform", components);
			InstaFinderUtils.Set<Transform>(ref DevNewsContainer_Transform, "DevNewsContainer_Transform", components);
			InstaFinderUtils.Set<Transform>(ref Backing_Transform, "Backing_Transform", components);
			InstaFinderUtils.Set<Transform>(ref RushContainerBackingInnerLight_Transform, "RushContainerBackingInnerLight_Transform", components);
			InstaFinderUtils.Set<Transform>(ref RushContainerBackingInner_Transform, "RushContainerBackingInner_Transform", components);
			InstaFinderUtils.Set<Transform>(ref closeButton_Transform, "closeButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref closeButtonInner_Transform, "closeButtonInner_Transform", components);
			InstaFinderUtils.Set<Transform>(ref exitIcon_Transform, "exitIcon_Transform", components);
			InstaFinderUtils.Set<Transform>(ref NewsContainer_Transform, "NewsContainer_Transform", components);
			InstaFinderUtils.Set<Transform>(ref NewsScroll_Transform, "NewsScroll_Transform", components);
			InstaFinderUtils.Set<Transform>(ref NewsGrid_Transform, "NewsGrid_Transform", components);
			InstaFinderUtils.Set<UIPanel>(ref PopupDevNews_UIPanel, "PopupDevNews_UIPanel", components);
			InstaFinderUtils.Set<UIPanel>(ref NewsScroll_UIPanel, "NewsScroll_UIPanel", components);
			InstaFinderUtils.Set<UIScrollView>(ref NewsScroll_UIScrollView, "NewsScroll_UIScrollView", components);
			InstaFinderUtils.Set<UISprite>(ref Dim_UISprite, "Dim_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref Backing_UISprite, "Backing_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref RushContainerBackingInnerLight_UISprite, "RushContainerBackingInnerLight_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref RushContainerBackingInner_UISprite, "RushContainerBackingInner_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref closeButton_UISprite, "closeButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref exitIcon_UISprite, "exitIcon_UISprite", components);
			InstaFinderUtils.Set<UIWidget>(ref DevNewsContainer_UIWidget, "DevNewsContainer_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref NewsContainer_UIWidget, "NewsContainer_UIWidget", components);

			// Wired once here. The dim button is instead set only after fade-in and cleared at
			// fade-out.
			closeButton_TinyButton.clickCallback = ExitNews;
		}

		public void ExitNews()
		{
			// Notifications are rechecked before closing, after Init has marked the news as seen.
			ScreenOverlay.instance.CheckNewNotifs();
			Close();
		}

		public override void Init()
		{
			base.Init();
			prevMask = ScreenOverlay.currentMask;
			GAME.ShowOverlayBits(OverlayElementType.None);

			// Clears references left by any earlier list before spawning a new one for the current
			// news.
			_newsEntries.Clear();
			List<NewsDef> news = DefManager.newsDataFile.GetSortedAvailableNews();
			for (int i = 0; i < news.Count; i++)
			{
				// Each entry is spawned under NewsGrid_Transform and given its NewsDef, in the
				// order GetSortedAvailableNews returns.
				CmpDevNewsEntry entry = CmpDevNewsEntry.Spawn(NewsGrid_Transform);
				entry.SetContent(news[i]);
				_newsEntries.Add(entry);
			}
			// News is marked as seen as soon as the popup is initialised, whether or not the user
			// scrolls through it.
			PlayerManager.persistentDeviceData.SeenNewsItems();
		}

		public override void Tick(float dt)
		{
			for (int i = 0; i < _newsEntries.Count; i++)
			{
				_newsEntries[i].Tick(dt);
			}
			// Input.GetKey is true on every frame the key is held. The State.Open check keeps
			// Close from being requested again after the popup leaves the Open state.
			if (Input.GetKey(KeyCode.Escape) && state == State.Open)
			{
				Close();
			}
			base.Tick(dt);
		}

		public override void Cleanup()
		{
			// Entries are handed back through CleanupTinyCmpList before the base cleanup runs.
			TinyCmp.CleanupTinyCmpList<CmpDevNewsEntry>(_newsEntries);
			base.Cleanup();
		}

		public override void SetContent(object content = null)
		{
			base.SetContent(content);
		}

		/// <summary>
		/// Entries are stacked downward from y = 0. Each step moves down from the entry's local y
		/// by its widget height plus the 30 unit buffer. For example, an entry at 0 with height 200
		/// puts the next one at -230. Positions are set before the scroll view is clamped and
		/// reset, so its bounds cover the whole list.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInCR(Dim_UISprite, 0.75f, 0f, null));

			float yOffset = 0f;
			for (int i = 0; i < _newsEntries.Count; i++)
			{
				CmpDevNewsEntry entry = _newsEntries[i];
				entry.CmpDevNewsEntry_Transform.localPosition = new Vector3(0f, yOffset, 0f);
				pos.Add(entry.CmpDevNewsEntry_Transform.localPosition);
				// SetPositions runs after the entry is placed. The next offset is then read back
				// from the entry's local y and its container height.
				entry.SetPositions();
				yOffset = entry.CmpDevNewsEntry_Transform.localPosition.y - entry.NewsContainer_UIWidget.height - NEWS_ITEM_BUFFER;
			}
			// Runs only after every entry is positioned, so the scroll view clamps and resets
			// against the full stacked list.
			NewsScroll_UIScrollView.RestrictWithinBounds(true);
			NewsScroll_UIScrollView.ResetPosition();

			yield return FadeInCR(panel, 1f, 0f);
			// The dim starts closing the popup only after the fade-in finishes, so taps during the
			// transition have no effect.
			Dim_TinyButton.clickCallback = ExitNews;
		}

		public override IEnumerator TransOutCR()
		{
			// Cleared first so that dim taps during the fade-out cannot call ExitNews again.
			Dim_TinyButton.clickCallback = null;
			GAME.ShowOverlayBits(prevMask);
			StartCoroutine(FadeOutCR(Dim_UISprite, 0f, null));
			yield return FadeOutCR(panel, 0f);
		}
	}
}
