/*
 * Shows one news item as a pooled UI entry. Its child components are looked up by name once per
 * instance and then filled from a NewsDef. Callers get an entry with Spawn, call SetContent, then
 * SetPositions to lay it out, and call Tick to refresh the countdown label and the spinner. All
 * three read the stored NewsDef, so SetContent must come first. A URL banner is downloaded by a
 * coroutine while the spinner shows, and Destroy returns the entry to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Represents a single news item that can be seen by the user.
	/// </summary>
	public class CmpDevNewsEntry : TinyCmp
	{
		/// <summary>
		/// Pool key and prefab name; Spawn and Destroy use the same value, so entries go back to
		/// the pool they came from.
		/// </summary>
		const string CMP_NAME = "CmpDevNewsEntry";
		/// <summary>
		/// Prefab cache shared by every entry and passed by ref to ObjFromPrefab.
		/// </summary>
		static GameObject prefab;
		
		/// <summary>
		/// Instafind fills these from the name-keyed dictionary; NonSerialized stops Unity from
		/// storing them, so they stay null until Instafind has run.
		/// </summary>
		[NonSerialized]	public BoxCollider2D NewsContainer_BoxCollider2D;
		[NonSerialized]	public BoxCollider2D NotifyMeButton_BoxCollider2D;
		[NonSerialized]	public TinyButton NotifyMeButton_TinyButton;
		[NonSerialized]	public TinyLabel TitleLabel_TinyLabel;
		[NonSerialized]	public TinyLabel DateLabel_TinyLabel;
		[NonSerialized]	public TinyLabel ContentLabel_TinyLabel;
		[NonSerialized]	public TinyLabel ExpireLabel_TinyLabel;
		[NonSerialized]	public TinyLabel NotifyMeLabel_TinyLabel;
		/// <summary>
		/// This field is serialized, but Instafind replaces it with a new TinyLinks, and
		/// SetPositions fills it from the news links.
		/// </summary>
		public TinyLinks tinyLinks;
		[NonSerialized]	public Transform CmpDevNewsEntry_Transform;
		[NonSerialized]	public Transform NewsContainer_Transform;
		[NonSerialized]	public Transform TitleContainer_Transform;
		[NonSerialized]	public Transform TitleBacking_Transform;
		[NonSerialized]	public Transform TitleLabel_Transform;
		[NonSerialized]	public Transform DateLabel_Transform;
		[NonSerialized]	public Transform DateBacking_Transform;
		[NonSerialized]	public Transform ImageContainer_Transform;
		[NonSerialized]	public Transform NewsBanner_Transform;
		[NonSerialized]	public Transform WWWNewsBanner_Transform;
		[NonSerialized]	public Transform SpinnerContainer_Transform;
		[NonSerialized]	public Transform ContentLabel_Transform;
		[NonSerialized]	public Transform LinkGrid_Transform;
		[NonSerialized]	public Transform PostContent_Transform;
		[NonSerialized]	public Transform ExpireLabel_Transform;
		[NonSerialized]	public Transform NotifyMeButton_Transform;
		[NonSerialized]	public Transform NotifyMeButtonOuter_Transform;
		[NonSerialized]	public Transform NotifyMeButtonInner_Transform;
		[NonSerialized]	public Transform NotifyMeLabel_Transform;
		[NonSerialized]	public UIGrid LinkGrid_UIGrid;
		[NonSerialized]	public UILabel TitleLabel_UILabel;
		[NonSerialized]	public UILabel DateLabel_UILabel;
		[NonSerialized]	public UILabel ContentLabel_UILabel;
		[NonSerialized]	public UILabel ExpireLabel_UILabel;
		[NonSerialized]	public UILabel NotifyMeLabel_UILabel;
		[NonSerialized]	public UISprite TitleBacking_UISprite;
		[NonSerialized]	public UISprite DateBacking_UISprite;
		[NonSerialized]	public UISprite NewsBanner_UISprite;
		[NonSerialized]	public UISprite NotifyMeButton_UISprite;
		[NonSerialized]	public UISprite NotifyMeButtonOuter_UISprite;
		[NonSerialized]	public UISprite NotifyMeButtonInner_UISprite;
		// WWW BANNER
		[NonSerialized]	public UITexture WWWNewsBanner_UITexture;
		[NonSerialized]	public UIWidget NewsContainer_UIWidget;
		[NonSerialized]	public UIWidget LinkGrid_UIWidget;
		[NonSerialized]	public UIWidget PostContent_UIWidget;

		/// <summary>
		/// Stays true while the entry is pooled, so a reused entry skips the lookup and does not
		/// spawn a second spinner.
		/// </summary>
		[NonSerialized]	public bool instafound;
		/// <summary>
		/// _showTime and _availableFor set the expiry window that SetTime counts down.
		/// </summary>
		DateTime _showTime;
		NewsDef _newsDef;
		TimeSpan _availableFor;
		CmpSpinner _spinner;
		/// <summary>
		/// Holds the last downloaded banner, so the next download can destroy it.
		/// </summary>
		Texture2D _wwwTexture;
	
		/// <summary>
		/// Builds a dictionary of the components on this object and its children, keyed by name,
		/// then assigns each reference field from its key. It must run before any other member uses
		/// those fields.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			
			InstaFinderUtils.Set( ref NewsContainer_BoxCollider2D, "NewsContainer_BoxCollider2D", dic);
			InstaFinderUtils.Set( ref NotifyMeButton_BoxCollider2D, "NotifyMeButton_BoxCollider2D", dic);
			InstaFinderUtils.Set( ref NotifyMeButton_TinyButton, "NotifyMeButton_TinyButton", dic);
			InstaFinderUtils.Set( ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", dic);
			InstaFinderUtils.Set( ref DateLabel_TinyLabel, "DateLabel_TinyLabel", dic);
			InstaFinderUtils.Set( ref ContentLabel_TinyLabel, "ContentLabel_TinyLabel", dic);
			InstaFinderUtils.Set( ref ExpireLabel_TinyLabel, "ExpireLabel_TinyLabel", dic);
			InstaFinderUtils.Set( ref NotifyMeLabel_TinyLabel, "NotifyMeLabel_TinyLabel", dic);
			InstaFinderUtils.Set( ref CmpDevNewsEntry_Transform, "CmpDevNewsEntry_Transform", dic);
			InstaFinderUtils.Set( ref NewsContainer_Transform, "NewsContainer_Transform", dic);
			InstaFinderUtils.Set( ref TitleContainer_Transform, "TitleContainer_Transform", dic);
			InstaFinderUtils.Set( ref TitleBacking_Transform, "TitleBacking_Transform", dic);
			InstaFinderUtils.Set( ref TitleLabel_Transform, "TitleLabel_Transform", dic);
			InstaFinderUtils.Set( ref DateLabel_Transform, "DateLabel_Transform", dic);
			InstaFinderUtils.Set( ref DateBacking_Transform, "DateBacking_Transform", dic);
			InstaFinderUtils.Set( ref ImageContainer_Transform, "ImageContainer_Transform", dic);
			InstaFinderUtils.Set( ref NewsBanner_Transform, "NewsBanner_Transform", dic);
			InstaFinderUtils.Set( ref WWWNewsBanner_Transform, "WWWNewsBanner_Transform", dic);
			InstaFinderUtils.Set( ref SpinnerContainer_Transform, "SpinnerContainer_Transform", dic);
			InstaFinderUtils.Set( ref ContentLabel_Transform, "ContentLabel_Transform", dic);
			InstaFinderUtils.Set( ref LinkGrid_Transform, "LinkGrid_Transform", dic);
			InstaFinderUtils.Set( ref PostContent_Transform, "PostContent_Transform", dic);
			InstaFinderUtils.Set( ref ExpireLabel_Transform, "ExpireLabel_Transform", dic);
			InstaFinderUtils.Set( ref NotifyMeButton_Transform, "NotifyMeButton_Transform", dic);
			InstaFinderUtils.Set( ref NotifyMeButtonOuter_Transform, "NotifyMeButtonOuter_Transform", dic);
			InstaFinderUtils.Set( ref NotifyMeButtonInner_Transform, "NotifyMeButtonInner_Transform", dic);
			InstaFinderUtils.Set( ref NotifyMeLabel_Transform, "NotifyMeLabel_Transform", dic);
			InstaFinderUtils.Set( ref LinkGrid_UIGrid, "LinkGrid_UIGrid", dic);
			InstaFinderUtils.Set( ref TitleLabel_UILabel, "TitleLabel_UILabel", dic);
			InstaFinderUtils.Set( ref DateLabel_UILabel, "DateLabel_UILabel", dic);
			InstaFinderUtils.Set( ref ContentLabel_UILabel, "ContentLabel_UILabel", dic);
			InstaFinderUtils.Set( ref ExpireLabel_UILabel, "ExpireLabel_UILabel", dic);
			InstaFinderUtils.Set( ref NotifyMeLabel_UILabel, "NotifyMeLabel_UILabel", dic);
			InstaFinderUtils.Set( ref TitleBacking_UISprite, "TitleBacking_UISprite", dic);
			InstaFinderUtils.Set( ref DateBacking_UISprite, "DateBacking_UISprite", dic);
			InstaFinderUtils.Set( ref NewsBanner_UISprite, "NewsBanner_UISprite", dic);
			InstaFinderUtils.Set( ref NotifyMeButton_UISprite, "NotifyMeButton_UISprite", dic);
			InstaFinderUtils.Set( ref NotifyMeButtonOuter_UISprite, "NotifyMeButtonOuter_UISprite", dic);
			InstaFinderUtils.Set( ref NotifyMeButtonInner_UISprite, "NotifyMeButtonInner_UISprite", dic);
			InstaFinderUtils.Set( ref WWWNewsBanner_UITexture, "WWWNewsBanner_UITexture", dic);
			InstaFinderUtils.Set( ref NewsContainer_UIWidget, "NewsContainer_UIWidget", dic);
			InstaFinderUtils.Set( ref LinkGrid_UIWidget, "LinkGrid_UIWidget", dic);
			InstaFinderUtils.Set( ref PostContent_UIWidget, "PostContent_UIWidget", dic);

			// This line needs the root transform set above, so it must follow the Set calls. It
			// records each child widget's starting depth.
			UIWidget[] widgets = CmpDevNewsEntry_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach( w => _initialDepths.Add(w, w.depth) );

			// The spinner is parented under its container and stays hidden until LoadWWWImage
			// shows it.
			_spinner = CmpSpinner.Spawn(SpinnerContainer_Transform);
			_spinner.CmpSpinner_Transform.SetActive(false);
			
			tinyLinks = new TinyLinks();
		}


		/// <summary>
		/// Takes an entry from the pool or the prefab under parent. Instafind runs only on
		/// instances that have not run it yet.
		/// </summary>
		public static CmpDevNewsEntry Spawn(Transform parent)
		{
			CmpDevNewsEntry cmp = ObjFromPrefab<CmpDevNewsEntry>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}


		/// <summary>
		/// SetContent wires this as the button's click handler. It records the current news item in
		/// persistent device data and saves it right away.
		/// </summary>
		public void NotifyMe()
		{
			PlayerManager.persistentDeviceData.AddPersistentNewsNotif(_newsDef);
			PlayerManager.persistentDeviceData.Save();
		}
		

		/// <summary>
		/// Fills the labels, banner and visibility flags from news, and stores news for SetTime,
		/// SetPositions and NotifyMe.
		/// </summary>
		public void SetContent( NewsDef news )
		{
			NotifyMeButton_TinyButton.clickCallback = NotifyMe;

			_showTime = news.showTime.ToDateTime;
			// Hours and seconds are zero; minutes above 59 carry over, so an availableMinutes of
			// 90 gives 1h30m.
			_availableFor = new TimeSpan(0,news.availableMinutes,0);
			_newsDef = news;

			TitleLabel_UILabel.text = news.Title;
			DateLabel_UILabel.text = news.showTime.GetDateString();
			// Lets NGUI markup in the body, such as colour tags, be parsed rather than shown as
			// text.
			ContentLabel_UILabel.supportEncoding = true;
			
			ContentLabel_UILabel.text = news.Body;

			WWWNewsBanner_Transform.SetActive( news.iconIsURL );
			NewsBanner_Transform.SetActive( !news.iconIsURL );
			ExpireLabel_Transform.SetActive(_newsDef.showAvailableFor);
			// SetTime runs after _newsDef is assigned because it reads its showAvailableFor flag.
			SetTime();
			NotifyMeButton_Transform.SetActive(_newsDef.showNotifyMe);

			// A URL icon is fetched asynchronously; otherwise icon is used as a sprite name.
			if (news.iconIsURL)
			{
				MonoBehaviorUtility.StartCR( LoadWWWImage( news.icon ) );
			}
			else
			{
				NewsBanner_UISprite.spriteName = news.icon;
			}
		}


		/// <summary>
		/// Stacks the parts below the content label, then resizes the container and its collider to
		/// fit.
		/// </summary>
		public void SetPositions()
		{
			float y = ContentLabel_UILabel.GetMidBottom().y;
			// The link grid goes 16 local units below the bottom middle of the content label.
			LinkGrid_Transform.SetY(y);
			LinkGrid_Transform.IncLocalY(-16);
			tinyLinks.Init( LinkGrid_UIGrid, _newsDef.tinyLinks );

			// With links, the post content starts at the bottom of the links' bounds; with null or
			// empty links, it sits where the content label ends.
			if( _newsDef.tinyLinks != null && _newsDef.tinyLinks.Length > 0 )
			{
				y = tinyLinks.bounds.min.y;
				PostContent_Transform.SetY(y);
			}
			else
			{
				PostContent_Transform.SetY(y);
			}

			if( _newsDef.showAvailableFor )
			{
				y = DateLabel_UILabel.GetMidBottom().y;
			}
			if( _newsDef.showNotifyMe )
			{
				y = NotifyMeButton_UISprite.GetMidBottom().y;
			}

			// Setting the container to zero size first keeps its old size out of the measured
			// bounds, so the container can also shrink.
			NewsContainer_UIWidget.SetDimensions(0,0);
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( NewsContainer_Transform );
			NewsContainer_UIWidget.SetDimensions((int)bounds.size.x, (int)bounds.size.y);
			// The collider keeps its width and takes the container's new height.
			NewsContainer_BoxCollider2D.size = new Vector2(NewsContainer_BoxCollider2D.size.x, NewsContainer_UIWidget.height);
		}
		
		public void Tick( float dt )
		{
			SetTime();
			if (_spinner != null)
			{
				_spinner.Tick( dt );
			}
		}
		
		/// <summary>
		/// remaining = availableFor - (server now - showTime); with 120 minutes available and the
		/// item shown 45 minutes ago, remaining is 75 minutes.
		/// </summary>
		void SetTime()
		{
			if ( _newsDef.showAvailableFor )
			{
				TimeSpan currentShown = TinyApiServer.CurrentDateTime.Subtract( _showTime );
				TimeSpan remaining = _availableFor.Subtract( currentShown );
				ExpireLabel_UILabel.text = TinyLoc.GetText("ui_common_available_for_time").Replace( "{TIME}", remaining.ToHMSTimeLeftString() );
			}
		}

		/// <summary>
		/// Downloads the banner from url while the spinner shows, then loads it into a new
		/// point-filtered texture.
		/// </summary>
		IEnumerator LoadWWWImage(string url)
		{
			if (_spinner != null)
			{
				_spinner.CmpSpinner_Transform.SetActive(true);
			}
			using (WWW www = new WWW(url))
			{
				yield return www;
				if (_spinner != null)
				{
					_spinner.CmpSpinner_Transform.SetActive(false);
				}

				Texture2D downloaded = www.texture;
				Texture2D tex = new Texture2D(downloaded.width, downloaded.height);
				UnityEngine.Object.Destroy(downloaded);
				tex.filterMode = FilterMode.Point;
				www.LoadImageIntoTexture (tex);
				WWWNewsBanner_UITexture.mainTexture = tex;
				// Destroying the previous download leaves at most one downloaded texture per
				// entry.
				if (_wwwTexture != null)
				{
					UnityEngine.Object.Destroy(_wwwTexture);
				}
				_wwwTexture = tex;
			}
		}

		/// <summary>
		/// Hands the entry back to the pool under CMP_NAME rather than destroying it, and the entry
		/// keeps instafound set.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy ();
			TinyObjectPooling.Despawn( this, CMP_NAME );
		}



	}
}
