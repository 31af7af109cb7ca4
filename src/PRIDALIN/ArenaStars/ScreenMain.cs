using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The main screen: a horizontal scroll of inner screens (team, home and store, in the order of
	/// eMainSelectionType, one screen width apart), the navigation buttons under them that centre
	/// each page, and the management diorama behind them: the display units of the current team and
	/// the princess, seen by the management camera. Events and guild are hosted too, as locked pages
	/// whose buttons (of type None) only play the locked effect.
	/// </summary>
	public class ScreenMain : UIBase
	{
		#region instafind
		[System.NonSerialized] public ScreenMain ScreenMain_ScreenMain;
		[System.NonSerialized] public Transform ScreenMain_Transform;
		[System.NonSerialized] public UIPanel ScreenMain_UIPanel;
		[System.NonSerialized] public Transform InnerScreens_Transform;
		[System.NonSerialized] public UIPanel InnerScreens_UIPanel;
		[System.NonSerialized] public UIScrollView InnerScreens_UIScrollView;
		[System.NonSerialized] public Transform InnerScreensGrid_Transform;
		[System.NonSerialized] public UICenterOnChild InnerScreensGrid_UICenterOnChild;
		[System.NonSerialized] public Transform NavButtons_Transform;
		[System.NonSerialized] public UIWidget NavButtons_UIWidget;
		[System.NonSerialized] public Transform activeScreenSelect_Transform;
		[System.NonSerialized] public UISprite activeScreenSelect_UISprite;
		[System.NonSerialized] public Transform teamButton_Transform;
		[System.NonSerialized] public TinyButton teamButton_TinyButton;
		[System.NonSerialized] public UILiveEffect teamButton_UILiveEffect;
		[System.NonSerialized] public UILabel teamButtonLabel_UILabel;
		[System.NonSerialized] public Transform teamButtonNotif_Transform;
		[System.NonSerialized] public Transform homeButton_Transform;
		[System.NonSerialized] public TinyButton homeButton_TinyButton;
		[System.NonSerialized] public UILiveEffect homeButton_UILiveEffect;
		[System.NonSerialized] public UILabel homeButtonLabel_UILabel;
		[System.NonSerialized] public Transform storeButton_Transform;
		[System.NonSerialized] public TinyButton storeButton_TinyButton;
		[System.NonSerialized] public UILiveEffect storeButton_UILiveEffect;
		[System.NonSerialized] public UILabel storeButtonLabel_UILabel;
		[System.NonSerialized] public Transform storeButtonNotif_Transform;
		[System.NonSerialized] public Transform storeButtonLock_Transform;
		[System.NonSerialized] public Transform eventsButton_Transform;
		[System.NonSerialized] public TinyButton eventsButton_TinyButton;
		[System.NonSerialized] public UILiveEffect eventsButton_UILiveEffect;
		[System.NonSerialized] public Transform guildButton_Transform;
		[System.NonSerialized] public TinyButton guildButton_TinyButton;
		[System.NonSerialized] public UILiveEffect guildButton_UILiveEffect;
		[System.NonSerialized] public Transform ManagementCamera_Transform;
		[System.NonSerialized] public Camera ManagementCamera_Camera;
		[System.NonSerialized] public ManagementCamera ManagementCamera_ManagementCamera;
		#endregion

		public static ScreenMain instance;
		public static ManagementCamera managementCamera;

		/// <summary>The fighters of the current team standing in the diorama, by team slot.</summary>
		public static List<SceneProp> currentDisplayUnits = new List<SceneProp>();
		public static SceneProp currentPrincessDisplayUnit;

		/// <summary>Set by the team screen each time it lays the units out.</summary>
		public static Bounds displayUnitsBounds;
		public static Bounds princessBounds;
		public static Bounds totalDisplayBounds;

		/// <summary>The page last centred; null until the first page comes to rest.</summary>
		public static UIInnerScreen selectedInnerScreen;
		/// <summary>The size of one page in the UI's local units: the screen's size.</summary>
		public static Vector2 finalLocalInnerScreenSize;

		/// <summary>The prefab display units and the chest screen's chest are spawned from.</summary>
		[System.NonSerialized] public GameObject displayUnitPrefab;

		public Vector2 lightSelectionOffset = new Vector2(0f, -0.1f);
		public float unitUIScaleMinDist = 10f;
		public float unitUIScaleMaxDist = 30f;
		public float unitUIScaleMin = 0.6f;
		public float unitUIScaleMax = 1f;
		public Vector3 displayCamStartPosition = new Vector3(0f, 2f, -20f);
		public Vector3 displayUnitsBoundsPadding = new Vector3(1f, 1f, 0f);
		public Vector3 displayUnitsBoundsOffset = new Vector3(0f, -0.5f, 0f);
		public Vector3 princessDisplayPosition = new Vector3(0f, 0f, 3f);
		public Vector3 princessBoundsSize = new Vector3(4f, 4f, 1f);
		public Vector3 princessBoundsOffset = new Vector3(0f, 1f, 0f);
		public Vector3 totalDisplayBoundsSize = new Vector3(14f, 8f, 1f);
		public Vector3 totalDisplayBoundsCenter = new Vector3(0f, 2f, 0f);

		/// <summary>The tab centred or being centred.</summary>
		[System.NonSerialized] public eMainSelectionType selected = eMainSelectionType.None;
		/// <summary>True while the navigation buttons slide in or out.</summary>
		[System.NonSerialized] public bool inNavButtonTransition;

		/// <summary>Team, home and store by their eMainSelectionType value.</summary>
		[System.NonSerialized] public UIInnerScreen[] innerScreens = new UIInnerScreen[(int)eMainSelectionType.COUNT];
		[System.NonSerialized] public InnerScreenTeam innerTeam;
		[System.NonSerialized] public InnerScreenHome innerHome;
		[System.NonSerialized] public InnerScreenStore innerStore;
		[System.NonSerialized] public InnerScreenEvents innerEvents;
		[System.NonSerialized] public InnerScreenGuild innerGuild;

		List<MainNavigationButton> _navButtons = new List<MainNavigationButton>();
		ToggleWidget _navToggle;
		bool _centeringPage;
		bool _scrollingEnabled = true;
		Coroutine _alphaCR;
		ScreenMainContent _content;

		public void Awake()
		{
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref ScreenMain_ScreenMain, "ScreenMain_ScreenMain", d);
			InstaFinderUtils.Set(ref ScreenMain_Transform, "ScreenMain_Transform", d);
			InstaFinderUtils.Set(ref ScreenMain_UIPanel, "ScreenMain_UIPanel", d);
			InstaFinderUtils.Set(ref InnerScreens_Transform, "InnerScreens_Transform", d);
			InstaFinderUtils.Set(ref InnerScreens_UIPanel, "InnerScreens_UIPanel", d);
			InstaFinderUtils.Set(ref InnerScreens_UIScrollView, "InnerScreens_UIScrollView", d);
			InstaFinderUtils.Set(ref InnerScreensGrid_Transform, "InnerScreensGrid_Transform", d);
			InstaFinderUtils.Set(ref InnerScreensGrid_UICenterOnChild, "InnerScreensGrid_UICenterOnChild", d);
			InstaFinderUtils.Set(ref NavButtons_Transform, "NavButtons_Transform", d);
			InstaFinderUtils.Set(ref NavButtons_UIWidget, "NavButtons_UIWidget", d);
			InstaFinderUtils.Set(ref activeScreenSelect_Transform, "activeScreenSelect_Transform", d);
			InstaFinderUtils.Set(ref activeScreenSelect_UISprite, "activeScreenSelect_UISprite", d);
			InstaFinderUtils.Set(ref teamButton_Transform, "teamButton_Transform", d);
			InstaFinderUtils.Set(ref teamButton_TinyButton, "teamButton_TinyButton", d);
			InstaFinderUtils.Set(ref teamButton_UILiveEffect, "teamButton_UILiveEffect", d);
			InstaFinderUtils.Set(ref teamButtonLabel_UILabel, "teamButtonLabel_UILabel", d);
			InstaFinderUtils.Set(ref teamButtonNotif_Transform, "teamButtonNotif_Transform", d);
			InstaFinderUtils.Set(ref homeButton_Transform, "homeButton_Transform", d);
			InstaFinderUtils.Set(ref homeButton_TinyButton, "homeButton_TinyButton", d);
			InstaFinderUtils.Set(ref homeButton_UILiveEffect, "homeButton_UILiveEffect", d);
			InstaFinderUtils.Set(ref homeButtonLabel_UILabel, "homeButtonLabel_UILabel", d);
			InstaFinderUtils.Set(ref storeButton_Transform, "storeButton_Transform", d);
			InstaFinderUtils.Set(ref storeButton_TinyButton, "storeButton_TinyButton", d);
			InstaFinderUtils.Set(ref storeButton_UILiveEffect, "storeButton_UILiveEffect", d);
			InstaFinderUtils.Set(ref storeButtonLabel_UILabel, "storeButtonLabel_UILabel", d);
			InstaFinderUtils.Set(ref storeButtonNotif_Transform, "storeButtonNotif_Transform", d);
			InstaFinderUtils.Set(ref storeButtonLock_Transform, "storeButtonLock_Transform", d);
			InstaFinderUtils.Set(ref eventsButton_Transform, "eventsButton_Transform", d);
			InstaFinderUtils.Set(ref eventsButton_TinyButton, "eventsButton_TinyButton", d);
			InstaFinderUtils.Set(ref eventsButton_UILiveEffect, "eventsButton_UILiveEffect", d);
			InstaFinderUtils.Set(ref guildButton_Transform, "guildButton_Transform", d);
			InstaFinderUtils.Set(ref guildButton_TinyButton, "guildButton_TinyButton", d);
			InstaFinderUtils.Set(ref guildButton_UILiveEffect, "guildButton_UILiveEffect", d);
			InstaFinderUtils.Set(ref ManagementCamera_Transform, "ManagementCamera_Transform", d);
			InstaFinderUtils.Set(ref ManagementCamera_Camera, "ManagementCamera_Camera", d);
			InstaFinderUtils.Set(ref ManagementCamera_ManagementCamera, "ManagementCamera_ManagementCamera", d);

			instance = this;
			managementCamera = ManagementCamera_ManagementCamera;
			UIBase.fullFlashDefault = ArenaStars.GameDefinition.fullFlashHighlight;

			displayUnitPrefab = TinyRes.LoadRes<GameObject>("SceneProp");
			SpawnDisplayUnits();

			// The pages: the three tabs at their enum index, then the two locked ones.
			innerTeam = SpawnInnerScreen<InnerScreenTeam>();
			innerHome = SpawnInnerScreen<InnerScreenHome>();
			innerStore = SpawnInnerScreen<InnerScreenStore>();
			innerEvents = SpawnInnerScreen<InnerScreenEvents>();
			innerGuild = SpawnInnerScreen<InnerScreenGuild>();
			innerScreens[(int)eMainSelectionType.Team] = innerTeam;
			innerScreens[(int)eMainSelectionType.Home] = innerHome;
			innerScreens[(int)eMainSelectionType.Store] = innerStore;
			innerEvents.gameObject.SetActive(false);
			innerGuild.gameObject.SetActive(false);
			LayoutPages();

			_navButtons.Add(new MainNavigationButton(teamButton_TinyButton, teamButton_UILiveEffect, eMainSelectionType.Team, CenterTo));
			_navButtons.Add(new MainNavigationButton(homeButton_TinyButton, homeButton_UILiveEffect, eMainSelectionType.Home, CenterTo));
			_navButtons.Add(new MainNavigationButton(storeButton_TinyButton, storeButton_UILiveEffect, eMainSelectionType.Store, CenterTo));
			_navButtons.Add(new MainNavigationButton(eventsButton_TinyButton, eventsButton_UILiveEffect, eMainSelectionType.None, null));
			_navButtons.Add(new MainNavigationButton(guildButton_TinyButton, guildButton_UILiveEffect, eMainSelectionType.None, null));
			_navToggle = new ToggleWidget(NavButtons_UIWidget);

			InnerScreens_UIScrollView.movement = UIScrollView.Movement.Horizontal;
			InnerScreens_UIScrollView.onDragFinished = CenterOnClosestPage;
			TinyUI.OnScreenResize += OnScreenResize;
		}

		T SpawnInnerScreen<T>() where T : UIInnerScreen
		{
			string name = typeof(T).Name;
			GameObject prefab = TinyRes.LoadRes<GameObject>(TinyUI.InnerScreensPath + "/" + name);
			GameObject page = TinyObjectPooling.Spawn(prefab, name, Vector3.zero, Quaternion.identity, InnerScreensGrid_Transform);
			return page.GetComponent<T>();
		}

		/// <summary>The display units and the princess, one unit per fighter slot of a team.</summary>
		void SpawnDisplayUnits()
		{
			for (int i = 0; i < currentDisplayUnits.Count; i++)
			{
				if (currentDisplayUnits[i] != null) TinyObjectPooling.Despawn(currentDisplayUnits[i]);
			}
			currentDisplayUnits.Clear();
			for (int i = 0; i < DefManager.teamFighterData.minTeamFighters; i++)
			{
				var unit = TinyObjectPooling.Spawn(displayUnitPrefab, "display unit", Vector3.zero, Quaternion.identity, null).GetComponent<SceneProp>();
				unit.index = i;
				unit.AddSelectionLight();
				currentDisplayUnits.Add(unit);
			}
			if (currentPrincessDisplayUnit != null) TinyObjectPooling.Despawn(currentPrincessDisplayUnit);
			currentPrincessDisplayUnit = TinyObjectPooling.Spawn(displayUnitPrefab, "display unit", princessDisplayPosition, Quaternion.identity, null).GetComponent<SceneProp>();
		}

		/// <summary>Each page one screen width to the right of the one before it.</summary>
		void LayoutPages()
		{
			finalLocalInnerScreenSize = TinyUI.cachedSize;
			for (int i = 0; i < innerScreens.Length; i++)
			{
				innerScreens[i].transform.localPosition = new Vector3(i * finalLocalInnerScreenSize.x, 0f, 0f);
			}
		}

		void OnScreenResize()
		{
			LayoutPages();
			if (selected != eMainSelectionType.None)
			{
				CenterTo(selected);
			}
		}

		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			_content = content as ScreenMainContent;
		}

		/// <summary>
		/// Every page is initialised, the starting one last so that its overlay and HUD win, then the
		/// starting page is centred and the overlay's daily crowns are brought up to date.
		/// </summary>
		public override void Init()
		{
			base.Init();
			eMainSelectionType start = _content != null ? _content.startingScreen : eMainSelectionType.Home;
			if (start == eMainSelectionType.None || start == eMainSelectionType.COUNT)
			{
				start = eMainSelectionType.Home;
			}

			MakeLabels();
			for (int i = 0; i < innerScreens.Length; i++)
			{
				if (i != (int)start) innerScreens[i].Init();
			}
			innerScreens[(int)start].Init();

			ShowNavButtons(true);
			EnableScrolling(true);
			RefreshStoreButton();
			RefreshNotifFlags();
			CenterTo(start);
			ScreenOverlay.instance.TryShowBountyContainer();
		}

		void MakeLabels()
		{
			teamButtonLabel_UILabel.text = eMainSelectionType.Team.Localized();
			homeButtonLabel_UILabel.text = eMainSelectionType.Home.Localized();
			storeButtonLabel_UILabel.text = eMainSelectionType.Store.Localized();
		}

		public override void LocalizationChanged(eTinyLocLanguage newLanguage)
		{
			base.LocalizationChanged(newLanguage);
			MakeLabels();
			for (int i = 0; i < innerScreens.Length; i++)
			{
				innerScreens[i].OnLanguageChanged();
			}
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			for (int i = 0; i < _navButtons.Count; i++)
			{
				_navButtons[i].Tick(dt);
			}
			for (int i = 0; i < innerScreens.Length; i++)
			{
				if (innerScreens[i].initialized) innerScreens[i].Tick(dt);
			}
			InnerScreenTeam.ShowPrincessSlideout(selectedInnerScreen == innerTeam);
			// The fighter editor ticks the units itself while it is up.
			if (!TinyUI.IsShowingUI<ScreenTeamEdit>())
			{
				for (int i = 0; i < currentDisplayUnits.Count; i++)
				{
					if (currentDisplayUnits[i].cardDefId > 0) currentDisplayUnits[i].Tick(dt);
				}
			}
			if (currentPrincessDisplayUnit != null && currentPrincessDisplayUnit.cardDefId > 0)
			{
				currentPrincessDisplayUnit.Tick(dt);
			}
		}

		public override void Cleanup()
		{
			TinyUI.OnScreenResize -= OnScreenResize;
			base.Cleanup();
		}

		#region navigation
		public MainNavigationButton GetNavButton(eMainSelectionType type)
		{
			for (int i = 0; i < _navButtons.Count; i++)
			{
				if (_navButtons[i].type == type) return _navButtons[i];
			}
			return null;
		}

		/// <summary>
		/// Scrolls the page of the tab to the middle; when it comes to rest it becomes the selected
		/// inner screen and gets OnCentered.
		/// </summary>
		public void CenterTo(eMainSelectionType type)
		{
			if (type == eMainSelectionType.None || type == eMainSelectionType.COUNT)
			{
				return;
			}
			selected = type;
			for (int i = 0; i < _navButtons.Count; i++)
			{
				_navButtons[i].Select(_navButtons[i].type == type);
			}
			UIInnerScreen page = innerScreens[(int)type];
			_centeringPage = true;
			InnerScreensGrid_UICenterOnChild.onFinished = () => PageCentered(page);
			InnerScreensGrid_UICenterOnChild.CenterOn(page.transform);
		}

		void PageCentered(UIInnerScreen page)
		{
			InnerScreensGrid_UICenterOnChild.onFinished = null;
			_centeringPage = false;
			UIInnerScreen previous = selectedInnerScreen;
			selectedInnerScreen = page;
			if (previous != page)
			{
				if (page == innerHome) ShowMainHudElements();
				else if (!TutorialManager.InScriptedBattle) GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab);
			}
			page.OnCentered();
		}

		/// <summary>After a drag the page nearest the middle is centred.</summary>
		void CenterOnClosestPage()
		{
			if (!_scrollingEnabled) return;
			float scrolled = -InnerScreens_Transform.localPosition.x;
			float width = Mathf.Max(1f, finalLocalInnerScreenSize.x);
			int index = Mathf.Clamp(Mathf.RoundToInt(scrolled / width), 0, innerScreens.Length - 1);
			CenterTo((eMainSelectionType)index);
		}

		/// <summary>True when no page scroll, nav button slide or UI transition is under way.</summary>
		public bool NOT_IN_TRANSITION()
		{
			return !_centeringPage && !inNavButtonTransition && !InnerScreens_UIScrollView.isDragging && !TinyUI.TransitionInProgress();
		}

		public void EnableScrolling(bool enable)
		{
			_scrollingEnabled = enable;
			InnerScreens_UIScrollView.enabled = enable;
		}

		/// <summary>Fades the navigation bar in or out; its buttons take no touch while hidden.</summary>
		public void ToggleNavigationButtons(bool show)
		{
			_navToggle.Toggle(show);
		}

		/// <summary>Slides every navigation button in or out, one after another.</summary>
		public static void ShowNavButtons(bool show)
		{
			if (instance == null) return;
			instance.ToggleNavigationButtons(show);
			instance.StartCoroutine(instance.SlideNavButtonsCR(show));
		}

		IEnumerator SlideNavButtonsCR(bool show)
		{
			inNavButtonTransition = true;
			for (int i = 0; i < _navButtons.Count; i++)
			{
				MainNavigationButton button = _navButtons[i];
				if (button.hidden == !show) continue;
				yield return show ? button.ShowCR() : button.HideCR();
			}
			inNavButtonTransition = false;
		}

		/// <summary>The home HUD: currencies, profile and arena (and the daily crowns once unlocked), and the navigation bar; none in the scripted battle.</summary>
		public static void ShowMainHudElements()
		{
			if (TutorialManager.InScriptedBattle)
			{
				GAME.ShowOverlayBits(OverlayElementType.None);
				return;
			}
			GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab | OverlayElementType.arenaContainer | (PlayerManager.CanShowBountys() ? OverlayElementType.bountiesContainer : OverlayElementType.None));
			ShowNavButtons(true);
		}
		#endregion

		#region store
		/// <summary>The store's sections are built again, for a new arena tier's offers.</summary>
		public void UpdateStoreSection()
		{
			if (innerStore != null && innerStore.initialized)
			{
				innerStore.RebuildSections();
			}
		}

		/// <summary>The store button shows a lock in the training arena, where the store is shut.</summary>
		public void RefreshStoreButton()
		{
			bool locked = PlayerManager.InTrainingArena && !TutorialManager.InScriptedBattle;
			storeButtonLock_Transform.SetActive(locked);
			storeButtonLabel_UILabel.alpha = locked ? 0.5f : 1f;
		}
		#endregion

		/// <summary>The dots on the nav buttons: new cards for the team, a new arena tier for the store.</summary>
		public void RefreshNotifFlags()
		{
			bool newCards = PlayerManager.persistentDeviceData.HasNewCardsOfType(eCardType.Hero) || PlayerManager.persistentDeviceData.HasNewCardsOfType(eCardType.Troop);
			teamButtonNotif_Transform.SetActive(newCards);
			storeButtonNotif_Transform.SetActive(PlayerManager.HighestArenaTier != PlayerManager.persistentDeviceData.highestArenaSeen && !PlayerManager.InTrainingArena);
			if (innerTeam != null && innerTeam.initialized)
			{
				innerTeam.RefreshNotifFlags();
			}
		}

		/// <summary>A newly reached arena tier is shown on the arena ladder, once.</summary>
		public void TryShowUnlockArena()
		{
			if (PlayerManager.persistentDeviceData.showUnlockedTier && !TinyUI.IsShowingUI<PopupArenaLadder>())
			{
				TinyUI.Queue<PopupArenaLadder>();
			}
		}

		/// <summary>Settings go to the device now and to the server after the usual wait.</summary>
		public void SaveSettings()
		{
			ArenaStars.SaveSettingsLocally();
			ArenaStars.QueueSaveSettingsToServer();
		}

		public void AlphaHide()
		{
			FadeMain(0f);
		}

		public void AlphaShow()
		{
			FadeMain(1f);
		}

		void FadeMain(float alpha)
		{
			GAME.StopCR(ref _alphaCR);
			_alphaCR = GAME.RunCR(TinyCR.Fade(a => ScreenMain_UIPanel.alpha = a, ScreenMain_UIPanel.alpha, alpha, windowTransSpeed));
		}

		#region management diorama
		public static void ShowFighters(bool show)
		{
			currentDisplayUnits.RunFuncOnAll(unit => unit.Show(show));
		}

		public static void ShowPrincess(bool show)
		{
			if (currentPrincessDisplayUnit != null) currentPrincessDisplayUnit.Show(show);
		}

		/// <summary>Turns the pulsing team-edit highlight of every display unit on or off.</summary>
		public static void SetScenePropsStatus(bool status)
		{
			currentDisplayUnits.RunFuncOnAll(unit => unit.UseHighlight(status));
			if (currentPrincessDisplayUnit != null) currentPrincessDisplayUnit.UseHighlight(status);
		}

		/// <summary>The diorama, its camera and the display units go away for a battle and come back after.</summary>
		public static void ShowManagementArenaAndUnits(bool show)
		{
			ArenaStars.EnableDiorama(show);
			if (managementCamera != null) managementCamera.gameObject.SetActive(show);
			currentDisplayUnits.RunFuncOnAll(unit => unit.gameObject.SetActive(show));
			if (currentPrincessDisplayUnit != null) currentPrincessDisplayUnit.gameObject.SetActive(show);
		}

		/// <summary>
		/// The display units are dressed again from the current team, whose cards may have changed
		/// level or been swapped while the diorama was away.
		/// </summary>
		public static void UpdateManagementArena()
		{
			TeamInst team = PlayerManager.CurrentTeam;
			if (team == null) return;
			List<int> cards = team.EquippedCardsDefIds();
			for (int i = 0; i < currentDisplayUnits.Count && i < cards.Count; i++)
			{
				CardInst card = PlayerManager.cards.GetInst(cards[i]);
				if (card != null) currentDisplayUnits[i].SetContent(card);
			}
			CardInst princess = PlayerManager.cards.GetInst(team.princessCardDefId);
			if (princess != null && currentPrincessDisplayUnit != null) currentPrincessDisplayUnit.SetContent(princess);
		}
		#endregion
	}
}
