/*
 * Local, per-device state that is written to a file through TinyUtils.SaveDataFile: cards flagged
 * as new, news the player has seen, pending news notifications and a few UI flags. Most mutators
 * save at once, and only when something changed. Save first drops expired or disabled
 * notifications, so every write leaves only live ones. The news checks compare the available list
 * from DefManager against seenNews.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    public class DevicePersistentData
    {
        public DevicePersistentData()
        {

        }

        /// <summary>
        /// Def ids of cards still flagged as new; a card counts as new while its id is here, the
        /// opposite of seenNews.
        /// </summary>
        public List<int> cards = new List<int>();
        /// <summary>
        /// Ids of news already seen; news counts as new while its id is absent.
        /// </summary>
        public List<int> seenNews = new List<int>();
        public List<PersistentNewsNotif> persistentNews = new List<PersistentNewsNotif>();
        public List<int> currentIcons = new List<int>();
        /// <summary>
        /// -1 until any arena has been recorded.
        /// </summary>
        public int highestArenaSeen = -1;
        public int lastSeenDailyItemsUnixStamp;
        public bool showUnlockedTier;
        public bool shownBountysUnlocked;

        public void Save()
        {
            // Pruning runs before every write, so the saved file never holds stale notifications.
            PruneExpiredPersistentNews();

            //Save this persistent device data to file
            string devicePersistentDataPath = ArenaStars.GetDevicePersistentDataPath();
            TinyUtils.SaveDataFile<DevicePersistentData>(devicePersistentDataPath, this);
        }

        public void PruneExpiredPersistentNews()
        {
            // Walks backwards so that RemoveAt does not shift and skip the next element.
            for (int i = persistentNews.Count - 1; i >= 0; --i)
            {
                NewsDef newsDef = persistentNews[i].Def;

                // Drops an entry if its def is disabled or its notification time is already
                // earlier than the server's current time.
                if (!newsDef.enabled || newsDef.notifTime.ToDateTime < TinyApiServer.CurrentDateTime)
                {
                    persistentNews.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds at most one notification per newsDefId and does not save; the next Save call
        /// persists it.
        /// </summary>
        public void AddPersistentNewsNotif(NewsDef def)
        {
            bool found = false;
            for (int i = 0; i < persistentNews.Count; ++i)
            {
                if (persistentNews[i].newsDefId == def.id)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                var pnn = new PersistentNewsNotif(def);
                persistentNews.Add(pnn);
            }
        }

        /// <summary>
        /// True as soon as one available news id is missing from seenNews; an empty news list gives
        /// false.
        /// </summary>
        public bool HasNews()
        {
            List<NewsDef> allNews = DefManager.newsDataFile.GetSortedAvailableNews();
            for (int i = 0; i < allNews.Count; i++)
            {
                if (seenNews.IndexOf(allNews[i].id) == -1)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsNewsNew(int defId)
        {
            return (seenNews.IndexOf(defId) == -1);
        }

        /// <summary>
        /// Marks every currently available news item as seen, then writes the file once.
        /// </summary>
        public void SeenNewsItems()
        {
            List<NewsDef> allNews = DefManager.newsDataFile.GetSortedAvailableNews();
            for (int i = 0; i < allNews.Count; i++)
            {
                if (seenNews.IndexOf(allNews[i].id) == -1)
                {
                    seenNews.Add(allNews[i].id);
                }
            }
            Save();
        }

        //// New cards
        public bool HasCards()
        {
            return cards.Count > 0;
        }

        //NEW CARDS
        public bool IsCardNew(int defId)
        {
            return (cards.IndexOf(defId) != -1);
        }

        /// <summary>
        /// Saves only when the id was not already present, so repeated calls cause no extra writes.
        /// </summary>
        public void AddNewCard(int defId)
        {
            if (cards.IndexOf(defId) == -1)
            {
                cards.Add(defId);
                Save();
            }
        }

        public void ClearNewCard(int defId)
        {
            if (cards.IndexOf(defId) != -1)
            {
                cards.Remove(defId);
                Save();
            }
        }

        /// <summary>
        /// Only enabled card defs of the given type are checked against the new-card list.
        /// </summary>
        public bool HasNewCardsOfType(eCardType cardType)
        {
            var cardDefs = TinyDefinition.GetDefs<CardDef>().Where(c => (c.enabled && c.cardType == cardType)).ToList();
            for (int i = 0; i < cardDefs.Count; ++i)
            {
                if (IsCardNew(cardDefs[i].id)) return true;
            }

            return false;
        }

        /// <summary>
        /// Overwrites the stamp and saves at once.
        /// </summary>
        public void AddNewDailyItemSeenStamp(int stamp)
        {
            lastSeenDailyItemsUnixStamp = stamp;
            Save();
        }
    }
}
