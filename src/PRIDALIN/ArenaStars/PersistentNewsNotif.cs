using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A news entry the player asked to be reminded of; kept in the device data so the reminder can
	/// be scheduled again each time the app closes. Each news def gets its own notification id,
	/// counted from NewsNotif so it never meets the numbered notification types.
	/// </summary>
	[Serializable]
	public class PersistentNewsNotif
	{
		public int newsDefId;
		public int notifId;

		[NonSerialized]
		private NewsDef _def;

		public PersistentNewsNotif()
		{
		}

		public PersistentNewsNotif(NewsDef def)
		{
			newsDefId = def.id;
			notifId = (int)eTinyLocalNotifType.NewsNotif + def.id;
			_def = def;
		}

		public NewsDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = TinyDefinition.LookupDefinition<NewsDef>(newsDefId);
				}
				return _def;
			}
		}

		public string Title { get { return Def.Title; } }
		public string Body { get { return Def.Body; } }

		/// <summary>
		/// Seconds from the server's current time to the news notification time; negative once it
		/// has passed.
		/// </summary>
		public int SecondsRemaining()
		{
			return TinyApiServer.GetSecondsUntil(TinyApiServer.ToUnixTime(Def.notifTime.ToDateTime));
		}
	}
}
