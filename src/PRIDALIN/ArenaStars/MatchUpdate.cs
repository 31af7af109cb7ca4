/*
 * Decodes one binary match-state packet from a BinaryReader into a MatchUpdate holding units,
 * players, projectiles, projectile death positions, props, traces and, once the match is over,
 * end-of-match results. Each nested type reads its own fields in a fixed order, and
 * MatchUpdate.Serialize calls them one after another, so the reading order must match the packet
 * layout byte for byte. Instances come from static per-type pools: Serialize takes them with
 * GetFromCacheList, and ReturnToCache hands an update and everything it owns back, emptying its
 * lists so the next Serialize starts clean. Positions, mana and card cooldowns use a 16-bit
 * fixed-point encoding decoded by SerializeFloatCompressed.
 */
using System.Collections.Generic;
using System.IO;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Snapshot of one packet; an instance is filled by Serialize and must go back through
    /// ReturnToCache before it is filled again, because Serialize appends to its lists rather than
    /// replacing them.
    /// </summary>
    public class MatchUpdate
    {
        /// <summary>
        /// Per-team result block read inside MatchEndData; the wire form is 13 bytes: a team byte,
        /// two uint32 values and an int32 trophy change.
        /// </summary>
        public class MatchEndTeamData
        {
            public byte Team;
            public uint PlayerId;
            public uint HeroKOs;
            public int TrophyDelta;

            public MatchEndTeamData()
            {
                
            }

            /// <summary>
            /// Field-by-field copy; all four fields are value types, so the copy shares nothing
            /// with rhs.
            /// </summary>
            public MatchEndTeamData( MatchEndTeamData rhs)
            {
                Team = rhs.Team;
                PlayerId = rhs.PlayerId;
                HeroKOs = rhs.HeroKOs;
                TrophyDelta = rhs.TrophyDelta;
            }

            public void Serialize(BinaryReader stream)
            {
                Team = stream.ReadByte();
                PlayerId = stream.ReadUInt32();
                HeroKOs = stream.ReadUInt32();
                TrophyDelta = stream.ReadInt32();
            }

            public void ReturnToCache()
            {
                // Instances made with new, including through the copy constructor, also join this
                // pool when returned.
                MatchUpdate.ReturnToCacheList(this, ref _cachedMatchEndTeamData);
            }
        }
        /// <summary>
        /// End-of-match block, present in the packet only when the update's gameState is PostMatch.
        /// </summary>
        public class MatchEndData
        {
            public int WinningTeam;
            public bool finalKO;
            public bool timeLimitReached;
            public MatchEndTeamData Team0Data;
            public MatchEndTeamData Team1Data;

            public MatchEndData()
            {
                
            }

            /// <summary>
            /// Builds fresh team records with new instead of taking them from the pool, so the copy
            /// shares no team object with rhs; rhs must have both team records set.
            /// </summary>
            public MatchEndData( MatchEndData rhs)
            {
                WinningTeam = rhs.WinningTeam;
                finalKO = rhs.finalKO;
                timeLimitReached = rhs.timeLimitReached;
                Team0Data = new MatchEndTeamData(rhs.Team0Data);
                Team1Data = new MatchEndTeamData(rhs.Team1Data);
            }

            /// <summary>
            /// Reads an int32 winning team, two one-byte flags, then team 0 and team 1 blocks in
            /// that order.
            /// </summary>
            public void Serialize(BinaryReader stream)
            {
                WinningTeam = stream.ReadInt32();
                finalKO = stream.ReadBoolean();
                timeLimitReached = stream.ReadBoolean();
                Team0Data = GetFromCacheList(ref _cachedMatchEndTeamData);
                Team0Data.Serialize(stream);
                Team1Data = GetFromCacheList(ref _cachedMatchEndTeamData);
                Team1Data.Serialize(stream);
            }

            /// <summary>
            /// Requires both team records to be set, as they are after Serialize or the copy
            /// constructor; nulling them stops this object from still pointing at pooled records
            /// that another update may reuse.
            /// </summary>
            public void ReturnToCache()
            {
                Team0Data.ReturnToCache();
                Team0Data = null;
                Team1Data.ReturnToCache();
                Team1Data = null;
                MatchUpdate.ReturnToCacheList(this, ref _cachedMatchEndData);
            }
        }
        /// <summary>
        /// One status effect on a unit; the id is sent as a single byte, so only ids 0 to 255 can
        /// arrive.
        /// </summary>
        public class StatusEffectInst
        {
            public int defId;
            public float addedTime;
            public StatusEffectDef def;

            public StatusEffectInst()
            {
                
            }

            public void Serialize(BinaryReader stream)
            {
                defId = stream.ReadByte();
                addedTime = stream.ReadSingle();

                // Resolves the definition object from the id right away, so code reading the unit
                // can use def without its own lookup.
                def = TinyDefinition.LookupDefinition<StatusEffectDef>(defId);                
            }

            public void ReturnToCache()
            {
                MatchUpdate.ReturnToCacheList(this, ref _cachedStatusEffects);
            }
        }

        /// <summary>
        /// One unit's state for this frame; fields sent only on a creation frame or behind a change
        /// bit stay as they were when their data is absent.
        /// </summary>
        public class Unit
        {
            public uint unitId;
            public int teamId;
            public UnitType unitType;
            public int unitDefID;
            public int level;
            public bool transmutated;
            public Vector3 position;
            public Vector3 velocity;
            public float curHealth;
            public float maxHealth;
            public ushort damageTaken;
            public ushort damageHealed;
            public int attackerId;
            public eUnitFacingDirection facing;
            public eSpineAnimationType animationId;
            public float animationTimestamp;
            public float animationSpeed;
            public float deathTimestamp;
            public float timeUntilNextSpawn;
            public bool visible;
            public bool isDead;
            public bool hitFrame;
            public bool healFrame;
            public bool teamOnePrincessTarget;
            public bool teamTwoPrincessTarget;
            public List<StatusEffectInst> statusEffects;
            public bool princessMovingTowardsDestination;
            public Vector3 princessDestination;

            /// <summary>
            /// Records which optional parts were present in the last read, so consumers can tell
            /// what changed this frame.
            /// </summary>
            public struct SerializedState
            {
                public bool createFrame;
                public bool animChanged;
                public bool curHealthChanged;
                public bool maxHealthChanged;
                public bool positionChanged;
                public bool visible;
            }
            public SerializedState serializedState;

            public Unit()
            {
                
            }           

            /// <summary>
            /// The unit id is a single byte on the wire, so ids range from 0 to 255 even though the
            /// field is a uint.
            /// </summary>
            public void Serialize(BinaryReader stream)
            {
                unitId = stream.ReadByte();

                serializedState.createFrame = stream.ReadByte() == 1 ? true : false;
                // Definition, level, type and team are sent only on the frame a unit is created;
                // on other frames these four fields are not assigned here.
                if(serializedState.createFrame)
                {
                    unitDefID = stream.ReadByte();
                    level = stream.ReadByte();
                    unitType = (UnitType)stream.ReadByte();
                    teamId = stream.ReadByte();
                }

                // Packed flags, high bit first: dead, has statuses, has princess target, team-two
                // target, team-one target, hit frame, facing, transmutated. For example 0xC5 (1100
                // 0101) sets dead, has statuses, hit frame and transmutated, with facing 0.
                byte flagBits = stream.ReadByte();

                isDead = (flagBits & 128) >> 7 == 1 ? true : false;
                bool hasStatuses = (flagBits & 64) >> 6 == 1 ? true : false;
                bool hasPrincessTarget = (flagBits & 32) >> 5 == 1 ? true : false;
                teamTwoPrincessTarget = (flagBits & 16) >> 4 == 1 ? true : false;
                teamOnePrincessTarget = (flagBits & 8) >> 3 == 1 ? true : false;
                hitFrame = (flagBits & 4) >> 2 == 1 ? true : false;
                // Facing takes just one bit, so only enum values 0 and 1 can be decoded.
                facing = (eUnitFacingDirection)((flagBits & 2) >> 1);
                transmutated = (flagBits & 1) == 1 ? true : false;

                // Second flag byte: bit 5 heal frame, bit 4 visible, then max health, current
                // health, animation and position change bits; bits 6 and 7 are not read.
                byte changeBits = stream.ReadByte();

                healFrame = (changeBits & 32) >> 5 == 1 ? true : false;

                visible = (changeBits & 16) >> 4 == 1 ? true : false;

                serializedState.maxHealthChanged = (changeBits & 8) >> 3 == 1 ? true : false;
                serializedState.curHealthChanged = (changeBits & 4) >> 2 == 1 ? true : false;
                serializedState.animChanged = (changeBits & 2) >> 1 == 1 ? true : false;
                serializedState.positionChanged = (changeBits & 1) == 1 ? true : false;

                // The optional blocks below are read in this exact order; the flags decide which
                // are present, so reading one out of order would shift every later value.
                if(serializedState.positionChanged)
                {
                    SerializeVector3Compressed(ref position, stream);
                }
                if(serializedState.animChanged)
                {
                    animationId = (eSpineAnimationType)stream.ReadByte();
                }                
                if(serializedState.curHealthChanged)
                {
                    curHealth = stream.ReadSingle();
                }
                if (serializedState.maxHealthChanged)
                {
                    maxHealth = stream.ReadSingle();
                }
                // Reset before the hit check so a frame without a hit reports zero damage and
                // attackerId -1 instead of the previous frame's values.
                damageTaken = 0;
                attackerId = -1;
                if (hitFrame)
                {
                    damageTaken = stream.ReadUInt16();
                    attackerId = stream.ReadInt32();
                }
                if (healFrame)
                {
                    damageHealed = stream.ReadUInt16();
                }
                // Animation timestamp and speed are sent on every frame, whatever the change bits
                // say.
                animationTimestamp = stream.ReadSingle();
                animationSpeed = stream.ReadSingle();
                if (isDead)
                {
                    deathTimestamp = stream.ReadSingle();
                }
                
                // The has-statuses bit gates a float read into timeUntilNextSpawn; the
                // status-effect count below is read in every case.
                if(hasStatuses)
                {
                    timeUntilNextSpawn = stream.ReadSingle();
                }
                // Created lazily on first use; effects are appended, so the list is only empty
                // here if ReturnToCache cleared it since the last read.
                if(statusEffects == null)
                {
                    statusEffects = new List<StatusEffectInst>();
                }
                // The count is one byte, so at most 255 effects per unit per frame.
                int numStatusEffects = stream.ReadByte();
                for(int i = 0; i < numStatusEffects; ++i)
                {
                    StatusEffectInst inst = GetFromCacheList(ref _cachedStatusEffects);
                    inst.Serialize(stream);
                    statusEffects.Add(inst);
                }

                // Reset first, so a frame without the princess-target bit reads as not moving,
                // with destination at the origin.
                princessMovingTowardsDestination = false;
                princessDestination = Vector3.zero;
                if (hasPrincessTarget)
                {
                    princessMovingTowardsDestination = stream.ReadByte() == 1 ? true : false;
                    SerializeVector3Compressed(ref princessDestination, stream);
                }
            }

            /// <summary>
            /// Returns every status effect to its pool before clearing, so a reused unit starts
            /// with an empty list; statusEffects must already exist, which it does after any
            /// Serialize.
            /// </summary>
            public void ReturnToCache()
            {
                for(int i = 0; i < statusEffects.Count; ++i)
                {
                    statusEffects[i].ReturnToCache();
                }
                statusEffects.Clear();
                MatchUpdate.ReturnToCacheList(this, ref _cachedUnits);
            }
        }

        /// <summary>
        /// Dead-unit record with a four-byte id; MatchUpdate.Serialize never fills deadUnits, but
        /// ReturnToCache still drains that list.
        /// </summary>
        public class DeadUnitInfo
        {
            public uint unitId = 0;
            public ushort damageTaken = 0;
            public int attackerId;
            public DeadUnitInfo()
            {
                    
            }

            public void Serialize(BinaryReader stream)
            {
                unitId = stream.ReadUInt32();
                damageTaken = stream.ReadUInt16();
                attackerId = stream.ReadInt32();
            }

            public void ReturnToCache()
            {
                MatchUpdate.ReturnToCacheList(this, ref _cachedDeadUnits);
            }
        }

        /// <summary>
        /// Per-player state; three card spawn slots and three ability slots are read before the
        /// player's own fields.
        /// </summary>
        public class PlayerInfo
        {
            public uint playerId;
            public int teamId;
            public float respawnCountdown;
            public float mana;
            public int xp;
            public int level;
            public uint deaths;
            public int heroLivesLeft;
            public int nextCardDefId;

            public bool moveFrame;
            public bool attackFrame;

            /// <summary>
            /// One of the three card slots; slotIndex is the position in tfSpawnData rather than a
            /// value from the packet.
            /// </summary>
            public class CardSpawnData
            {
                public float cooldown;
                public int defId;
                public ulong slotIndex;
                public bool canUse;

                public CardSpawnData()
                {
                    
                }

                public void Serialize(BinaryReader stream, ulong index)
                {
                    slotIndex = index;
                    // The cooldown uses the same compressed scale as positions, so its step is
                    // 0.008 and its range is about -393.2 to 131.1.
                    MatchUpdate.SerializeFloatCompressed(ref cooldown, stream, MatchUpdate.sCompressedFloatRange);
                    defId = stream.ReadByte();
                    canUse = stream.ReadBoolean();
                }

                public void ReturnToCache()
                {
                    MatchUpdate.ReturnToCacheList(this, ref _cachedCardSpawnData);
                }
            }

            /// <summary>
            /// One of the three ability slots; unlike card slots its cooldown is a full four-byte
            /// float.
            /// </summary>
            public class PrincessAbilityData
            {
                public uint defId;
                public float cooldown;
                public bool canUse;
                public ulong slotIndex;

                public PrincessAbilityData()
                {
                    
                }

                public void Serialize(BinaryReader stream, ulong index)
                {
                    slotIndex = index;
                    defId = stream.ReadByte();
                    cooldown = stream.ReadSingle();
                    canUse = stream.ReadBoolean();
                }

                public void ReturnToCache()
                {
                    MatchUpdate.ReturnToCacheList(this, ref _cachedPrincessAbilityData);
                }
            }

            /// <summary>
            /// Fixed at three entries each, matching the three reads per kind in Serialize and the
            /// three returns in ReturnToCache.
            /// </summary>
            public CardSpawnData[] tfSpawnData = new CardSpawnData[3];
            public PrincessAbilityData[] abilityData = new PrincessAbilityData[3];

            public PlayerInfo()
            {
                
            }

            /// <summary>
            /// Each slot takes a pooled object and overwrites the array entry, so the previous
            /// objects must have been returned first or they leave the pool for good.
            /// </summary>
            public void Serialize(BinaryReader stream)
            {
                for (ulong i = 0; i < 3; ++i)
                {
                    tfSpawnData[i] = GetFromCacheList(ref _cachedCardSpawnData);
                    tfSpawnData[i].Serialize(stream, i);
                }
                for (ulong i = 0; i < 3; ++i)
                {
                    abilityData[i] = GetFromCacheList(ref _cachedPrincessAbilityData);
                    abilityData[i].Serialize(stream, i);
                }
                playerId = stream.ReadUInt32();
                teamId = stream.ReadByte();
                respawnCountdown = stream.ReadSingle();
                xp = stream.ReadInt32();
                SerializeFloatCompressed(ref mana, stream, sCompressedFloatRange);

                // Packed 16-bit field: bits 0-7 next card id, bits 8-10 level (0-7), bits 11-13
                // deaths (0-7), bits from 14 up hero lives. For example 0x4A05 gives card 5, level
                // 2, 1 death and 1 life left.
                ushort buffer = stream.ReadUInt16();
                nextCardDefId = (buffer & 0x00ff);
                level = (buffer & 0x700) >> 8;
                deaths = (uint)((buffer & 0x3800) >> 11);
                heroLivesLeft = (buffer & 0x1C000) >> 14;

                // Only the low two bits carry flags: bit 0 move frame, bit 1 attack frame.
                byte buffer2 = stream.ReadByte();
                moveFrame = (buffer2 & 0x01) == 1 ? true : false;
                attackFrame = ((buffer2 & 0x02) >> 1) == 1 ? true : false;
            }

            /// <summary>
            /// Expects all six slots to be filled, as they are after Serialize; clearing them keeps
            /// this pooled object from holding slot objects that are back in their pools.
            /// </summary>
            public void ReturnToCache()
            {
                for (int i = 0; i < tfSpawnData.Length; ++i)
                {
                    tfSpawnData[i].ReturnToCache();
                    tfSpawnData[i] = null;
                }
                for (int i = 0; i < abilityData.Length; ++i)
                {
                    abilityData[i].ReturnToCache();
                    abilityData[i] = null;
                }
                MatchUpdate.ReturnToCacheList(this, ref _cachedPlayerInfos);
            }
        }

        /// <summary>
        /// Projectile state; the id is a single byte, and creation-only fields are sent just once,
        /// on the creation frame.
        /// </summary>
        public class Projectile
        {
            public uint id;
            public int defId;
            public Vector3 position;
            public int teamId;
            public bool disposed;
            public uint ownerId;
            public eSpineBoneType spawnBone;
            public eUnitFacingDirection facingDirection;
            public bool createFrame;

            public Projectile()
            {
                
            }

            public void Serialize(BinaryReader stream)
            {
                id = stream.ReadByte();

                createFrame = stream.ReadByte() == 1 ? true : false;
                if(createFrame)
                {
                    defId = stream.ReadByte();
                    // Team in the low four bits (0-15) and facing in bit 4; for example 0x13 gives
                    // team 3, facing 1.
                    byte buffer = stream.ReadByte();
                    teamId = buffer & 0xF;
                    facingDirection = (eUnitFacingDirection)(((buffer & 0x10) >> 4));
                    ownerId = stream.ReadByte();
                    spawnBone = (eSpineBoneType)stream.ReadByte();
                }

                // Position and the disposed flag are read on every frame, created or not.
                SerializeVector3Compressed(ref position, stream);

                disposed = stream.ReadByte() == 1 ? true : false;
            }
            public void ReturnToCache()
            {
                MatchUpdate.ReturnToCacheList(this, ref _cachedProjectiles);
            }
        }

        /// <summary>
        /// Prop state; unlike projectiles, every field is sent on every frame, so no value carries
        /// over from an earlier read.
        /// </summary>
        public class Prop
        {
            public uint id;
            public int teamId;
            public int defId;
            public eUnitFacingDirection ownerFacingDirection;
            public Vector3 position;
            public bool disposed;

            public Prop()
            {
                
            }

            public void Serialize(BinaryReader stream)
            {
                id = stream.ReadByte();

                // Same packing as a projectile's creation byte: team in bits 0-3, owner facing in
                // bit 4.
                byte teamAndFacing = stream.ReadByte();
                teamId = teamAndFacing & 0xF;
                ownerFacingDirection = (eUnitFacingDirection)((teamAndFacing & 0x10) >> 4);
                defId = stream.ReadByte();

                SerializeVector3Compressed(ref position, stream);
                disposed = stream.ReadByte() == 1 ? true : false;
            }

            public void ReturnToCache()
            {
                MatchUpdate.ReturnToCacheList(this, ref _cachedProps);
            }
        }

        /// <summary>
        /// Null unless the last Serialize ran while gameState was PostMatch.
        /// </summary>
        public MatchEndData matchEndData;
        /// <summary>
        /// Not read by Serialize; it must be set before Serialize, because it decides whether the
        /// end-of-match block is read.
        /// </summary>
        public eGameState gameState;
        public float stateTime;
        /// <summary>
        /// Ordering number of the packet; GetTimeDifference turns the gap between two of these into
        /// time.
        /// </summary>
        public ulong packetId;

        public List<Unit> units = new List<Unit>();
        public List<DeadUnitInfo> deadUnits = new List<DeadUnitInfo>();
        public List<PlayerInfo> playerInfos = new List<PlayerInfo>();
        public List<Projectile> projectiles = new List<Projectile>();
        public List<Prop> props = new List<Prop>();

        /// <summary>
        /// Each entry is a two-element pair of tracer id and tracee id, each read from a single
        /// byte.
        /// </summary>
        public List<uint[]> traces = new List<uint[]>();
        public Dictionary<uint, Vector3> projectileDeathPositions = new Dictionary<uint, Vector3>();

        public List<Projectile> creationProjectiles = new List<Projectile>();
        public List<Unit> creationUnits = new List<Unit>();        
				
        /// <summary>
        /// Guards PreCacheAll so the pools are filled only once per process.
        /// </summary>
        private static bool _cached = false;

        /// <summary>
        /// Pool of whole updates; public so callers can take an update with GetFromCacheList before
        /// filling it.
        /// </summary>
        public static List<MatchUpdate> cachedMatchUpdates = new List<MatchUpdate>();

        /// <summary>
        /// Pools are static and shared by every update; taking an object removes it, so one object
        /// never sits in two live updates at once.
        /// </summary>
        private static List<Unit> _cachedUnits = new List<Unit>();
        private static List<DeadUnitInfo> _cachedDeadUnits = new List<DeadUnitInfo>();
        private static List<PlayerInfo> _cachedPlayerInfos = new List<PlayerInfo>();
        private static List<StatusEffectInst> _cachedStatusEffects = new List<StatusEffectInst>();
        private static List<PlayerInfo.CardSpawnData> _cachedCardSpawnData = new List<PlayerInfo.CardSpawnData>();
        private static List<PlayerInfo.PrincessAbilityData> _cachedPrincessAbilityData = new List<PlayerInfo.PrincessAbilityData>();
        private static List<Projectile> _cachedProjectiles = new List<Projectile>();
        private static List<Prop> _cachedProps = new List<Prop>();
        private static List<MatchEndTeamData> _cachedMatchEndTeamData = new List<MatchEndTeamData>();
        private static List<MatchEndData> _cachedMatchEndData = new List<MatchEndData>();
				
        // NOTE:
        // Floating point precision drops the further it gets from 0.  Due to the TFs that can travel off-axis this is very noticeable in the movement,
        // no matter what methods we tried to send that off-axis data in a way that maintains consistency over a full match.
        // This does not have this issue as it builds a delta onto our world-space precision range.  this allows for LOS and TF movements on the z-axis
        // to remain smooth throughout the match.
        private static float sCompressionPrecision = 1000.0f;
        /// <summary>
        /// Scale used for positions, mana and card cooldowns; with a precision of 1000 each step of
        /// the 16-bit value is 8/1000 = 0.008.
        /// </summary>
        private static float sCompressedFloatRange = 8.0f;
        /// <summary>
        /// Raw value that decodes to zero; subtracting it lets the signed short cover the range
        /// around the origin.
        /// </summary>
        private static short sShortOffset = 16383;

        /// <summary>
        /// Appends amount freshly made objects to the end of list, keeping whatever it already
        /// held.
        /// </summary>
        private static void CacheData<T>(ref List<T> list, int amount) where T : new()
        {
            List<T> tempList = new List<T>();
            for (int i = 0; i < amount; ++i)
            {
                T data = new T();
                tempList.Add(data);
            }
            while (tempList.Count > 0)
            {
                T data = tempList[0];
                tempList.RemoveAt(0);
                list.Add(data);
            }
        }

        /// <summary>
        /// Fills the main pools up front so early packets reuse objects instead of allocating; dead
        /// units and match-end records are not pre-filled and are created on demand.
        /// </summary>
        public static void PreCacheAll()
        {
            if (_cached)
                return;
            _cached = true;
            CacheData(ref cachedMatchUpdates, 200);
            CacheData(ref _cachedUnits, 500);
            CacheData(ref _cachedPlayerInfos, 500);
            CacheData(ref _cachedStatusEffects, 500);
            CacheData(ref _cachedCardSpawnData, 1000);
            CacheData(ref _cachedPrincessAbilityData, 1000);
            CacheData(ref _cachedProjectiles, 500);
            CacheData(ref _cachedProps, 200);
        }

        /// <summary>
        /// Takes from the end so removal stays constant-time; when the pool is empty it makes a new
        /// object, so callers always get an instance.
        /// </summary>
        public static T GetFromCacheList<T>(ref List<T> list) where T : new()
        {
            if (list.Count > 0)
            {
                int last = list.Count - 1;
                T item = list[last];
                list.RemoveAt(last);
                return item;
            }
            return new T();
        }

        /// <summary>
        /// Adds without checking for duplicates, so each object must be returned only once or it
        /// could later be handed out twice.
        /// </summary>
        private static void ReturnToCacheList<T>(T data, ref List<T> list)
        {
            list.Add(data);
        }

        private static void SerializeVector3(ref Vector3 vec, BinaryReader stream)
        {
            vec.x = stream.ReadSingle();
            vec.y = stream.ReadSingle();
            vec.z = stream.ReadSingle();
        }

        /// <summary>
        /// Reduces to (raw - 16383) * range / 1000. With range 8, raw 16383 gives 0, raw 16508
        /// gives 1.0, and the short's limits give about -393.2 and 131.1.
        /// </summary>
        private static void SerializeFloatCompressed(ref float f, BinaryReader stream, float range)
        {
            short buffer = stream.ReadInt16();
            float plannedRange = range * sCompressionPrecision;
            f = ((((float)buffer - sShortOffset) / sCompressionPrecision) * plannedRange) / sCompressionPrecision;
        }

        /// <summary>
        /// Reads x, y, z in that order, two bytes each, all on the same 0.008 scale.
        /// </summary>
        private static void SerializeVector3Compressed(ref Vector3 vec, BinaryReader stream)
        {
            SerializeFloatCompressed(ref vec.x, stream, sCompressedFloatRange);
            SerializeFloatCompressed(ref vec.y, stream, sCompressedFloatRange);
            SerializeFloatCompressed(ref vec.z, stream, sCompressedFloatRange);
        }
				
		/// <summary>
		/// Reads the packet sections in a fixed order: units, players, projectiles, projectile
		/// deaths, props, traces, then match end. Each count is a single byte, so a section holds
		/// at most 255 entries.
		/// </summary>
		public void Serialize(BinaryReader stream)
        {
            byte numUnits = stream.ReadByte();
            for (uint i = 0U; i < numUnits; i += 1U)
            {
                Unit data = GetFromCacheList(ref _cachedUnits);
                data.Serialize(stream);
                this.units.Add(data);
            }
            byte numPlayers = stream.ReadByte();
            for (uint i = 0U; i < numPlayers; i += 1U)
            {
                PlayerInfo data = GetFromCacheList(ref _cachedPlayerInfos);
                data.Serialize(stream);
                this.playerInfos.Add(data);
            }
            byte numProjectiles = stream.ReadByte();
            for (uint i = 0; i < numProjectiles; i += 1U)
            {
                Projectile data = GetFromCacheList(ref _cachedProjectiles);
                data.Serialize(stream);
                this.projectiles.Add(data);
            }
            // A new dictionary every read, so death positions never carry over; a repeated
            // projectile id makes Dictionary.Add throw and stops the read.
            this.projectileDeathPositions = new Dictionary<uint, Vector3>();
            byte numProjectileDeaths = stream.ReadByte();
            for (uint i = 0; i < numProjectileDeaths; i++)
            {
                uint id = stream.ReadByte();
                Vector3 vector3 = Vector3.zero;
                SerializeVector3Compressed(ref vector3, stream);
                this.projectileDeathPositions.Add(id, vector3);
            }
            byte numProps = stream.ReadByte();
            for (uint i = 0U; i < numProps; i += 1U)
            {
                Prop data = GetFromCacheList(ref _cachedProps);
                data.Serialize(stream);
                this.props.Add(data);
            }
            uint tracesCount = stream.ReadByte();
            for (uint i = 0U; i < tracesCount; i += 1U)
            {
                uint tracer = stream.ReadByte();
                uint tracee = stream.ReadByte();
                this.traces.Add(new uint[]
                {
                    tracer,
                    tracee
                });
            }
            // Cleared first, so an update read outside PostMatch never shows a stale result.
            this.matchEndData = null;
            if (this.gameState == eGameState.PostMatch)
            {
                this.matchEndData = GetFromCacheList(ref _cachedMatchEndData);
                this.matchEndData.Serialize(stream);
            }
        }
        /// <summary>
        /// Returns every child object to its pool before clearing each list, then pools the update
        /// itself; the update must not be used after this call.
        /// </summary>
        public void ReturnToCache()
        {
            for (int i = 0; i < this.units.Count; i++)
            {
                this.units[i].ReturnToCache();
            }
            this.units.Clear();
            for (int i = 0; i < this.deadUnits.Count; i++)
            {
                this.deadUnits[i].ReturnToCache();
            }
            this.deadUnits.Clear();
            for (int i = 0; i < this.playerInfos.Count; i++)
            {
                this.playerInfos[i].ReturnToCache();
            }
            this.playerInfos.Clear();
            for (int i = 0; i < this.projectiles.Count; i++)
            {
                this.projectiles[i].ReturnToCache();
            }
            this.projectiles.Clear();
            for (int i = 0; i < this.props.Count; i++)
            {
                this.props[i].ReturnToCache();
            }
            this.props.Clear();
            // Trace pairs are plain arrays, not pooled, so they are just dropped.
            this.traces.Clear();
            if (this.matchEndData != null)
            {
                this.matchEndData.ReturnToCache();
                this.matchEndData = null;
            }
            ReturnToCacheList(this, ref cachedMatchUpdates);
        }

        /// <summary>
        /// Divides the packet-id gap by the send frequency; for example ids 130 and 100 with a
        /// frequency of 30 give 1.0. Pass the later update as a.
        /// </summary>
        public static float GetTimeDifference(MatchUpdate a, MatchUpdate b)
        {
            return (float)(a.packetId - b.packetId) / Game.instance.packetSendFrequency;
        }
    }
}
