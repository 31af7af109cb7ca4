// Stand-in for the game's servers (not the real ones): one room's match, played as a plain simulation and sent as the match updates the client's Game reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FlatBuffers;
using PRIDALIN.ArenaStars;
using fb = PRIDALIN.ArenaStars.fb;
using V2 = System.Numerics.Vector2;

namespace GameServer
{
    /// <summary>
    /// A match between two seats (a player and a player, or a player and a bot), on the arena of the
    /// first player's tier. Each team has a princess (its team's hero card) and an engine, placed
    /// from the arena's spawn info; cards summon the team fighters they stand for. Units take their
    /// health, speed and power from the definitions at the card's level; fighters walk to the
    /// nearest enemy and strike it, engines shoot projectiles at enemies in reach, the princess
    /// walks where her player clicks and strikes what is near. A princess that falls is a KO for
    /// the other team and comes back after a while until her lives (heroLives) are spent; an engine
    /// that falls, or a princess out of lives, ends the match. When matchLength runs out the team
    /// with more KOs wins; even KOs go to overtime, where the next KO wins, and its end is a draw.
    ///
    /// The positions are the arena's ground plane (x, z); the update's y is 0.
    /// </summary>
    public class MatchRoom
    {
        // The rules the definitions leave open, kept plain.
        public const float MELEE_RANGE = 1.5f;
        public const float PRINCESS_RANGE = 2f;
        public const float ENGINE_RANGE = 6f;
        public const float ENGINE_BEHIND_PRINCESS = 4f;
        public const float FIGHTER_SPAWN_AHEAD = 2f;
        public const float ATTACK_INTERVAL = 1f;
        public const float PROJECTILE_SPEED = 12f;
        public const float MANA_PER_SECOND = 0.5f;
        public const float SUMMON_COOLDOWN = 1f;
        public const float RESPAWN_SECONDS = 5f;
        public const float ABILITY_RADIUS = 3f;
        public const float ABILITY_POWER_FACTOR = 2f;
        public const float READY_TIMEOUT = 15f;
        public const float PRE_MATCH_SECONDS = 3f;
        public const float POST_MATCH_SECONDS = 3f;
        public const float DEAD_UNIT_SECONDS = 2f;
        public const byte GAME_UPDATE = 0;

        public readonly ulong id;
        public readonly ulong matchingId;
        public readonly Seat[] seats;
        public readonly ArenaDefinition arena;
        internal double pending;

        readonly MatchServer server;
        readonly MatchDefs defs;
        readonly List<Unit> units = new List<Unit>();
        readonly List<Projectile> projectiles = new List<Projectile>();
        fb.eGameState gameState = fb.eGameState.LoadingMatch;
        float stateTime;
        float matchTime;
        ushort packetId;
        EndData end;

        public bool Finished { get; private set; }

        /// <summary>The seats and both teams' princess and engine, made from the accounts' current teams.</summary>
        internal MatchRoom(MatchServer server, ulong id, ulong matchingId, Account first, Account second, Func<ulong> nextId)
        {
            this.server = server;
            this.id = id;
            this.matchingId = matchingId;
            defs = server.defs;
            arena = defs.ArenaForTier(first.data.tier);
            seats = new[]
            {
                NewSeat(0, first, first, nextId()),
                second != null ? NewSeat(1, second, second, nextId()) : NewSeat(1, null, first, 0),
            };
            foreach (var seat in seats)
            {
                seat.princess = Spawn(seat, UnitType.Princess, seat.hero, PrincessSpawn(seat.team));
                V2 back = new V2(PrincessSpawn(seat.team).X - Toward(seat.team) * ENGINE_BEHIND_PRINCESS, PrincessSpawn(seat.team).Y);
                seat.engine = Spawn(seat, UnitType.Engine, seat.engineCard, back);
            }
        }

        /// <summary>A seat from an account's current team; a bot (account null) fields a copy of its opponent's team.</summary>
        Seat NewSeat(int team, Account account, Account teamOf, ulong handoffId)
        {
            var d = teamOf.data;
            var t = d.teams.FirstOrDefault(x => x.teamIndex == d.teamId) ?? d.teams.FirstOrDefault() ?? new TeamInst();
            Func<int, CardInst> card = defId => new CardInst { cardDefId = defId, level = Math.Max(1, d.cards.FirstOrDefault(c => c.cardDefId == defId)?.level ?? 1) };
            var seat = new Seat
            {
                room = this,
                team = team,
                bot = account == null,
                account = account,
                playerId = account != null ? account.data.id : 0x80000000u | (uint)id,
                name = account != null ? account.data.name : "Bot",
                trophies = d.trophies,
                level = d.level,
                profileIconId = d.profileIconId,
                tier = d.tier,
                handoffId = handoffId,
                keys = account != null ? MatchServer.KeyPair.Of(account) ?? new MatchServer.KeyPair() : new MatchServer.KeyPair(),
                hero = card(t.princessCardDefId),
                engineCard = card(t.engineCardDefId),
                livesLeft = defs.battle.heroLives,
                mana = 0,
            };
            seat.deck = (t.equippedCardsDefIds ?? new int[0]).Where(x => defs.Card(x) != null).Select(card).ToList();
            for (int i = 0; i < seat.slots.Length; i++) seat.slots[i] = i < seat.deck.Count ? seat.deck[i] : null;
            foreach (var c in seat.deck.Skip(seat.slots.Length)) seat.queue.Enqueue(c);
            var princess = defs.Princess(defs.Card(seat.hero.cardDefId)?.typeDefId ?? 0);
            var abilityIds = princess != null ? princess.abilityDefIds : new int[0];
            for (int i = 0; i < seat.abilities.Length; i++)
                seat.abilities[i] = i < abilityIds.Length && defs.Ability(abilityIds[i]) != null ? defs.Ability(abilityIds[i]) : null;
            return seat;
        }

        V2 PrincessSpawn(int team)
        {
            var spawn = arena != null && arena.spawnInfo.Length > team ? arena.spawnInfo[team].princessPosition : new UnityEngine.Vector3(team == 0 ? -10f : 10f, 0f, 0f);
            return new V2(spawn.x, spawn.z);
        }

        /// <summary>+1 when the enemy side is toward +x.</summary>
        float Toward(int team)
        {
            int sign = Math.Sign(PrincessSpawn(1 - team).X - PrincessSpawn(team).X);
            return sign != 0 ? sign : (team == 0 ? 1 : -1);
        }

        // ---------------------------------------------------------------- join data
        /// <summary>The join response: the room (arena) and both players' data with their card and ability buttons.</summary>
        internal int BuildJoinResponse(FlatBufferBuilder b, sbyte tickRate)
        {
            var players = seats.Select(seat =>
            {
                var name = b.CreateString(seat.name);
                var hero = fb.CardInst.CreateCardInst(b, seat.hero.cardDefId, seat.hero.level, 0);
                var engine = fb.CardInst.CreateCardInst(b, seat.engineCard.cardDefId, seat.engineCard.level, 0);
                var equipped = fb.PlayerData.CreateEquippedCardsVector(b, seat.deck.Select(c => fb.CardInst.CreateCardInst(b, c.cardDefId, c.level, 0)).ToArray());
                var buttons = fb.PlayerData.CreateCardButtonsVector(b, Enumerable.Range(0, seat.slots.Length)
                    .Select(i => fb.CardButtonData.CreateCardButtonData(b, (sbyte)i, seat.slots[i]?.cardDefId ?? 0, seat.cooldowns[i])).ToArray());
                var abilities = fb.PlayerData.CreateAbilityButtonsVector(b, Enumerable.Range(0, seat.abilities.Length).Where(i => seat.abilities[i] != null)
                    .Select(i => fb.AbilityButtonData.CreateAbilityButtonData(b, (sbyte)i, seat.abilities[i].id, seat.abilityCooldowns[i], false)).ToArray());
                return fb.PlayerData.CreatePlayerData(b, seat.playerId, (sbyte)seat.team, name, hero, engine, equipped, seat.tier, (ulong)Math.Max(0, seat.trophies),
                    seat.profileIconId, seat.level, seat.bot ? fb.ePlayerType.AI : fb.ePlayerType.Player, seat.bot, seat.bot ? 1 : 0,
                    seat.bot ? eAIPlayStyleType.Offensive : eAIPlayStyleType.None, seat.bot ? server.options.botSummonSeconds : 0f, buttons, abilities);
            }).ToArray();
            var room = fb.RoomData.CreateRoomData(b, (ushort)(arena != null ? arena.id : 0));
            var gameData = fb.GameData.CreateGameData(b, room, fb.GameData.CreatePlayerDataVector(b, players));
            return fb.NetMultiJoinRoomResponse.CreateNetMultiJoinRoomResponse(b, gameData, tickRate).Value;
        }

        // ---------------------------------------------------------------- input
        internal void Input(Seat seat, fb.GameInput input)
        {
            bool playing = gameState == fb.eGameState.Match || gameState == fb.eGameState.Overtime;
            switch (input.InputType)
            {
                case fb.eGameInputType.SummonTeamFighter:
                    if (playing) Summon(seat, input.TeamFighterIndex);
                    break;
                case fb.eGameInputType.UseAbility:
                    if (playing) UseAbility(seat, input.AbilityIndex);
                    break;
                case fb.eGameInputType.Click:
                    var click = input.ClickPos;
                    if (playing && click.HasValue && seat.princess != null && !seat.princess.dead)
                    {
                        seat.princess.destination = new V2(click.Value.X, click.Value.Y);
                        seat.princess.forceMove = input.ForceMove;
                    }
                    break;
            }
        }

        /// <summary>
        /// A card slot's card, when its mana is there and the slot has cooled down, becomes its
        /// team fighter just ahead of the princess; the next card takes the slot and the used one
        /// goes to the back of the queue. The client hears SummonTeamFighterResponse for the slot.
        /// </summary>
        bool Summon(Seat seat, int slot)
        {
            if (slot < 0 || slot >= seat.slots.Length || seat.slots[slot] == null || seat.cooldowns[slot] > 0f) return false;
            var card = seat.slots[slot];
            var cardDef = defs.Card(card.cardDefId);
            if (cardDef == null || cardDef.cardType != eCardType.Troop || seat.mana < cardDef.manaCost) return false;
            seat.mana -= cardDef.manaCost;
            var from = seat.princess != null && !seat.princess.dead ? seat.princess.pos : PrincessSpawn(seat.team);
            float lane = (units.Count(u => u.owner == seat && u.type == UnitType.TeamFighter) % 3 - 1) * 1.5f;
            Spawn(seat, UnitType.TeamFighter, card, new V2(from.X + Toward(seat.team) * FIGHTER_SPAWN_AHEAD, from.Y + lane));
            seat.queue.Enqueue(card);
            seat.slots[slot] = seat.queue.Dequeue();
            seat.cooldowns[slot] = SUMMON_COOLDOWN;
            seat.attackFrame = true;
            if (seat.session != null && !seat.bot)
                server.SendMessageTo(seat.session, b => fb.SummonTeamFighterResponse.CreateSummonTeamFighterResponse(b, slot).Value, fb.NetMessageType.SummonTeamFighterResponse);
            return true;
        }

        /// <summary>An ability off cooldown strikes every enemy around the princess with twice her power.</summary>
        void UseAbility(Seat seat, int slot)
        {
            var p = seat.princess;
            if (slot < 0 || slot >= seat.abilities.Length || seat.abilities[slot] == null || seat.abilityCooldowns[slot] > 0f || p == null || p.dead) return;
            seat.abilityCooldowns[slot] = seat.abilities[slot].coolDown;
            SetAnimation(p, eSpineAnimationType.Ability1_Start + slot * 3);
            foreach (var enemy in units.Where(u => u.team != seat.team && !u.dead && V2.Distance(u.pos, p.pos) <= ABILITY_RADIUS).ToList())
                Damage(p, enemy, p.power * ABILITY_POWER_FACTOR);
        }

        // ---------------------------------------------------------------- the simulation
        internal void Tick(float dt)
        {
            foreach (var u in units) { u.hit = false; u.damageTaken = 0; u.attackerId = -1; }
            foreach (var s in seats) { s.moveFrame = false; s.attackFrame = false; }
            // A disposed projectile went out once, in the update after the tick that disposed it.
            projectiles.RemoveAll(p => p.disposed);
            units.RemoveAll(u => u.dead && stateTime - u.deathStateTime > DEAD_UNIT_SECONDS);

            switch (gameState)
            {
                case fb.eGameState.LoadingMatch:
                    if (seats.Where(s => !s.bot).All(s => s.ready) || stateTime >= READY_TIMEOUT) ChangeState(fb.eGameState.PreMatch);
                    break;
                case fb.eGameState.PreMatch:
                    if (stateTime >= PRE_MATCH_SECONDS)
                    {
                        ChangeState(fb.eGameState.Match);
                        foreach (var s in seats) s.mana = defs.battle.playerDef.maxMana / 2f;
                    }
                    break;
                case fb.eGameState.Match:
                case fb.eGameState.Overtime:
                    matchTime += dt;
                    Play(dt);
                    if (end == null) CheckTime();
                    break;
                case fb.eGameState.PostMatch:
                    if (stateTime >= POST_MATCH_SECONDS) { ChangeState(fb.eGameState.Ended); Finished = true; }
                    break;
            }
            // After the state's step: the first update of a new state already carries time into
            // it, which the client needs to take that update's units (Game takes a non-match
            // update only with a state time past its own).
            stateTime += dt;
        }

        void ChangeState(fb.eGameState next)
        {
            gameState = next;
            stateTime = 0f;
        }

        /// <summary>The mana rate doubles in the last round (roundData) and in overtime.</summary>
        float ManaRate
        {
            get
            {
                var rounds = defs.battle.roundData;
                bool lastRound = gameState == fb.eGameState.Overtime || (rounds.Count > 1 && matchTime > rounds[rounds.Count - 1].roundTime);
                return MANA_PER_SECOND * (lastRound ? 2f : 1f);
            }
        }

        void Play(float dt)
        {
            float maxMana = defs.battle.playerDef.maxMana;
            foreach (var s in seats)
            {
                s.mana = Math.Min(maxMana, s.mana + ManaRate * dt);
                for (int i = 0; i < s.cooldowns.Length; i++) s.cooldowns[i] = Math.Max(0f, s.cooldowns[i] - dt);
                for (int i = 0; i < s.abilityCooldowns.Length; i++) s.abilityCooldowns[i] = Math.Max(0f, s.abilityCooldowns[i] - dt);
                if (s.princess.dead && s.livesLeft > 0)
                {
                    s.respawn -= dt;
                    if (s.respawn <= 0f)
                    {
                        s.respawn = 0f;
                        s.princess = Spawn(s, UnitType.Princess, s.hero, PrincessSpawn(s.team));
                    }
                }
                if (s.bot) BotPlay(s, dt);
            }
            foreach (var u in units.ToList())
            {
                if (u.dead || end != null) continue;
                u.attackTimer = Math.Max(0f, u.attackTimer - dt);
                switch (u.type)
                {
                    case UnitType.Engine: EngineAct(u); break;
                    case UnitType.Princess: PrincessAct(u, dt); break;
                    default: FighterAct(u, dt); break;
                }
            }
            foreach (var p in projectiles.Where(x => !x.disposed)) Fly(p, dt);
        }

        /// <summary>The bot summons the first card it can pay for, one every few seconds.</summary>
        void BotPlay(Seat s, float dt)
        {
            s.botTimer -= dt;
            if (s.botTimer > 0f) return;
            for (int i = 0; i < s.slots.Length; i++)
            {
                if (Summon(s, i)) { s.botTimer = server.options.botSummonSeconds; return; }
            }
        }

        Unit NearestEnemy(Unit u, float within = float.MaxValue)
        {
            Unit best = null;
            float bestDistance = within;
            foreach (var e in units)
            {
                if (e.team == u.team || e.dead) continue;
                float d = V2.Distance(e.pos, u.pos);
                if (d <= bestDistance) { best = e; bestDistance = d; }
            }
            return best;
        }

        void EngineAct(Unit u)
        {
            var target = NearestEnemy(u, ENGINE_RANGE);
            u.target = target;
            if (target == null) { SetAnimation(u, eSpineAnimationType.Idle); return; }
            Face(u, target.pos);
            if (u.attackTimer > 0f) return;
            u.attackTimer = ATTACK_INTERVAL;
            SetAnimation(u, eSpineAnimationType.Attack, true);
            projectiles.Add(new Projectile { id = NextProjectileId(), defId = defs.ProjectileDefId, team = u.team, owner = u, target = target, pos = u.pos, facing = u.facing, damage = u.power });
        }

        void PrincessAct(Unit u, float dt)
        {
            var enemy = NearestEnemy(u, PRINCESS_RANGE);
            u.target = enemy;
            if (u.destination.HasValue && (u.forceMove || enemy == null))
            {
                if (MoveToward(u, u.destination.Value, dt, 0.05f)) u.destination = null;
                u.owner.moveFrame = true;
                return;
            }
            if (enemy != null) { Strike(u, enemy); return; }
            SetAnimation(u, eSpineAnimationType.Idle);
        }

        void FighterAct(Unit u, float dt)
        {
            var enemy = NearestEnemy(u);
            u.target = enemy;
            if (enemy == null) { SetAnimation(u, eSpineAnimationType.Idle); return; }
            if (V2.Distance(enemy.pos, u.pos) <= MELEE_RANGE) Strike(u, enemy);
            else MoveToward(u, enemy.pos, dt, MELEE_RANGE);
        }

        /// <summary>Steps toward a point at the unit's speed; true once within reach of it.</summary>
        bool MoveToward(Unit u, V2 to, float dt, float reach)
        {
            float distance = V2.Distance(u.pos, to);
            Face(u, to);
            if (distance <= reach || u.speed <= 0f) { SetAnimation(u, eSpineAnimationType.Idle); return distance <= reach; }
            float step = Math.Min(u.speed * dt, distance - reach);
            u.pos += V2.Normalize(to - u.pos) * step;
            SetAnimation(u, eSpineAnimationType.Move);
            return V2.Distance(u.pos, to) <= reach + 0.001f;
        }

        void Strike(Unit u, Unit enemy)
        {
            Face(u, enemy.pos);
            if (u.attackTimer > 0f) return;
            u.attackTimer = ATTACK_INTERVAL;
            SetAnimation(u, eSpineAnimationType.Attack, true);
            Damage(u, enemy, u.power);
        }

        void Fly(Projectile p, float dt)
        {
            if (p.target.dead) { Dispose(p); return; }
            float distance = V2.Distance(p.pos, p.target.pos);
            float step = PROJECTILE_SPEED * dt;
            if (step >= distance)
            {
                p.pos = p.target.pos;
                Damage(p.owner, p.target, p.damage);
                Dispose(p);
                return;
            }
            p.pos += V2.Normalize(p.target.pos - p.pos) * step;
        }

        static void Dispose(Projectile p) { p.disposed = true; }

        void Damage(Unit attacker, Unit target, float amount)
        {
            if (target.dead || end != null) return;
            float dealt = Math.Min(amount, target.hp);
            target.hp -= dealt;
            target.hit = true;
            target.damageTaken = (ushort)Math.Min(ushort.MaxValue, target.damageTaken + (int)Math.Round(dealt));
            target.attackerId = attacker.id;
            attacker.owner.xp += (int)Math.Round(dealt);
            attacker.owner.attackFrame = true;
            if (target.hp <= 0f) Kill(target);
        }

        void Kill(Unit u)
        {
            u.dead = true;
            u.hp = 0f;
            u.deathTimestamp = matchTime;
            u.deathStateTime = stateTime;
            SetAnimation(u, eSpineAnimationType.Death);
            var owner = u.owner;
            var other = seats[1 - owner.team];
            if (u.type == UnitType.Engine)
            {
                End(other.team, true, false);
            }
            else if (u.type == UnitType.Princess)
            {
                other.kos++;
                owner.deaths++;
                owner.livesLeft = Math.Max(0, owner.livesLeft - 1);
                owner.respawn = RESPAWN_SECONDS;
                if (owner.livesLeft == 0 || gameState == fb.eGameState.Overtime) End(other.team, true, false);
            }
        }

        void CheckTime()
        {
            if (gameState == fb.eGameState.Match && stateTime >= defs.battle.matchLength)
            {
                if (seats[0].kos != seats[1].kos) End(seats[0].kos > seats[1].kos ? 0 : 1, false, true);
                else { ChangeState(fb.eGameState.Overtime); }
            }
            else if (gameState == fb.eGameState.Overtime && stateTime >= defs.battle.overtimeLength)
            {
                End(-1, false, true);
            }
        }

        /// <summary>The end: the results go out with the updates, and each player's is reported for checkMatchResults.</summary>
        void End(int winningTeam, bool finalKO, bool timeLimitReached)
        {
            end = new EndData { winningTeam = winningTeam, finalKO = finalKO, timeLimitReached = timeLimitReached };
            foreach (var s in seats)
            {
                bool won = s.team == winningTeam, draw = winningTeam == -1;
                if (s.bot) continue;
                long trophies = server.TrophiesOf(s.account);
                s.trophyDelta = draw ? 0 : won ? GameState.TROPHIES_PER_WIN : -(int)Math.Min(trophies, GameState.TROPHIES_PER_LOSS);
                server.ReportResult(s.playerId, new MatchResult { won = won, draw = draw, crowns = s.kos });
            }
            foreach (var u in units.Where(x => !x.dead)) SetAnimation(u, u.team == winningTeam ? eSpineAnimationType.Victory : eSpineAnimationType.Idle);
            ChangeState(fb.eGameState.PostMatch);
        }

        Unit Spawn(Seat seat, UnitType type, CardInst card, V2 pos)
        {
            var cardDef = defs.Card(card.cardDefId);
            UnitDef def = defs.UnitOf(cardDef);
            int level = card.level;
            var u = new Unit
            {
                id = NextUnitId(),
                team = seat.team,
                owner = seat,
                type = type,
                defId = def != null ? def.id : 0,
                level = level,
                pos = pos,
                maxHp = Math.Max(1f, def != null ? def.GetAttribVal(Attrib.Health, level) : 1f),
                speed = def != null ? def.GetAttribVal(Attrib.Speed, level) : 0f,
                power = def != null ? def.GetAttribVal(Attrib.Power, level) : 0f,
                facing = Toward(seat.team) > 0 ? eUnitFacingDirection.Right : eUnitFacingDirection.Left,
                animation = eSpineAnimationType.Idle,
                animationTimestamp = matchTime,
            };
            u.hp = u.maxHp;
            units.Add(u);
            return u;
        }

        byte NextUnitId()
        {
            for (int i = 1; i < 256; i++)
            {
                byte candidate = (byte)(i);
                if (!units.Any(u => u.id == candidate)) return candidate;
            }
            throw new InvalidOperationException("No unit id left");
        }

        byte NextProjectileId()
        {
            for (int i = 1; i < 256; i++)
            {
                byte candidate = (byte)i;
                if (!projectiles.Any(p => p.id == candidate)) return candidate;
            }
            return 0;
        }

        static void Face(Unit u, V2 to)
        {
            if (to.X > u.pos.X + 0.001f) u.facing = eUnitFacingDirection.Right;
            else if (to.X < u.pos.X - 0.001f) u.facing = eUnitFacingDirection.Left;
        }

        void SetAnimation(Unit u, eSpineAnimationType animation, bool restart = false)
        {
            if (u.animation == animation && !restart) return;
            u.animation = animation;
            u.animationTimestamp = matchTime;
        }

        // ---------------------------------------------------------------- the update
        /// <summary>
        /// One match update for a seat, in the order MatchUpdate and Game.OnNetGameUpdate read it:
        /// the packet type, packet id, game state and state time; the units (a create block the first
        /// time this seat hears of one), the two players, the projectiles, the projectile deaths, the
        /// props, the traces, and in PostMatch the end data.
        /// </summary>
        internal byte[] BuildUpdate(Seat to)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(GAME_UPDATE);
            w.Write(packetId++);
            w.Write((byte)gameState);
            w.Write(stateTime);

            var princessTargets = seats.Select(s => s.princess != null && !s.princess.dead ? s.princess.target : null).ToArray();
            var sent = units.Take(255).ToList();
            w.Write((byte)sent.Count);
            foreach (var u in sent)
            {
                w.Write(u.id);
                bool create = to.announced.Add(u);
                w.Write((byte)(create ? 1 : 0));
                if (create)
                {
                    w.Write((byte)u.defId);
                    w.Write((byte)u.level);
                    w.Write((byte)u.type);
                    w.Write((byte)u.team);
                }
                bool hasPrincessTarget = u.type == UnitType.Princess;
                byte flags = (byte)((u.dead ? 128 : 0) | (hasPrincessTarget ? 32 : 0) | (princessTargets[1] == u ? 16 : 0) | (princessTargets[0] == u ? 8 : 0)
                    | (u.hit ? 4 : 0) | ((int)u.facing & 1) << 1);
                w.Write(flags);
                // Visible, max and current health, animation and position are sent every time.
                w.Write((byte)(16 | 8 | 4 | 2 | 1));
                WriteCompressed(w, u.pos.X); WriteCompressed(w, 0f); WriteCompressed(w, u.pos.Y);
                w.Write((byte)u.animation);
                w.Write(u.hp);
                w.Write(u.maxHp);
                if (u.hit)
                {
                    w.Write(u.damageTaken);
                    w.Write(u.attackerId);
                }
                w.Write(u.animationTimestamp);
                w.Write(1f);
                if (u.dead) w.Write(u.deathTimestamp);
                w.Write((byte)0); // status effects
                if (hasPrincessTarget)
                {
                    w.Write((byte)(u.destination.HasValue ? 1 : 0));
                    var d = u.destination ?? u.pos;
                    WriteCompressed(w, d.X); WriteCompressed(w, 0f); WriteCompressed(w, d.Y);
                }
            }

            w.Write((byte)seats.Length);
            foreach (var s in seats) WritePlayer(w, s);

            w.Write((byte)projectiles.Count);
            foreach (var p in projectiles)
            {
                w.Write(p.id);
                bool create = to.announcedProjectiles.Add(p);
                w.Write((byte)(create ? 1 : 0));
                if (create)
                {
                    w.Write((byte)p.defId);
                    w.Write((byte)((p.team & 0xF) | ((int)p.facing & 1) << 4));
                    w.Write(p.owner.id);
                    w.Write((byte)0); // spawn bone
                }
                WriteCompressed(w, p.pos.X); WriteCompressed(w, 0f); WriteCompressed(w, p.pos.Y);
                w.Write((byte)(p.disposed ? 1 : 0));
            }
            var deaths = projectiles.Where(p => p.disposed).ToList();
            w.Write((byte)deaths.Count);
            foreach (var p in deaths)
            {
                w.Write(p.id);
                WriteCompressed(w, p.pos.X); WriteCompressed(w, 0f); WriteCompressed(w, p.pos.Y);
            }
            w.Write((byte)0); // props
            w.Write((byte)0); // traces

            if (gameState == fb.eGameState.PostMatch && end != null)
            {
                w.Write(end.winningTeam);
                w.Write(end.finalKO);
                w.Write(end.timeLimitReached);
                foreach (var s in seats)
                {
                    w.Write((byte)s.team);
                    w.Write(s.playerId);
                    w.Write((uint)s.kos);
                    w.Write(s.trophyDelta);
                }
            }
            return ms.ToArray();
        }

        /// <summary>
        /// A player: three card slots (cooldown, card, usable), three ability slots, then the id,
        /// team, respawn countdown, experience, mana, the packed next card / level / deaths / lives,
        /// and the move and attack bits.
        /// </summary>
        void WritePlayer(BinaryWriter w, Seat s)
        {
            bool playing = gameState == fb.eGameState.Match || gameState == fb.eGameState.Overtime;
            for (int i = 0; i < s.slots.Length; i++)
            {
                var card = s.slots[i];
                var def = card != null ? defs.Card(card.cardDefId) : null;
                WriteCompressed(w, s.cooldowns[i]);
                w.Write((byte)(card != null ? card.cardDefId : 0));
                w.Write(playing && def != null && s.cooldowns[i] <= 0f && s.mana >= def.manaCost);
            }
            for (int i = 0; i < s.abilities.Length; i++)
            {
                var ability = s.abilities[i];
                w.Write((byte)(ability != null ? ability.id : 0));
                w.Write(s.abilityCooldowns[i]);
                w.Write(playing && ability != null && s.abilityCooldowns[i] <= 0f && !s.princess.dead);
            }
            w.Write(s.playerId);
            w.Write((byte)s.team);
            w.Write(s.princess.dead ? s.respawn : 0f);
            w.Write(s.xp);
            WriteCompressed(w, s.mana);
            int tiers = defs.battle.experienceTiers.Count(t => s.xp >= t);
            int next = s.queue.Count > 0 ? s.queue.Peek().cardDefId : 0;
            w.Write((ushort)((next & 0xFF) | (Math.Min(tiers, 7) << 8) | (Math.Min(s.deaths, 7) << 11) | (Math.Min(s.livesLeft, 3) << 14)));
            w.Write((byte)((s.moveFrame ? 1 : 0) | (s.attackFrame ? 2 : 0)));
        }

        /// <summary>The client's compressed float: a short, (value / 0.008) + 16383.</summary>
        static void WriteCompressed(BinaryWriter w, float value)
        {
            double raw = Math.Round(value / 0.008) + 16383;
            w.Write((short)Math.Clamp(raw, short.MinValue, short.MaxValue));
        }

        // ---------------------------------------------------------------- state
        /// <summary>One side of the match.</summary>
        public class Seat
        {
            public MatchRoom room;
            public int team;
            public bool bot;
            internal Account account;
            public uint playerId;
            public string name;
            public long trophies;
            public uint level;
            public int profileIconId;
            public int tier;
            public ulong handoffId;
            internal MatchServer.KeyPair keys;
            internal MatchServer.Session session;
            public bool joined;
            public bool ready;
            public bool reservationAcknowledged;

            public CardInst hero;
            public CardInst engineCard;
            public List<CardInst> deck = new List<CardInst>();
            public CardInst[] slots = new CardInst[3];
            public float[] cooldowns = new float[3];
            public Queue<CardInst> queue = new Queue<CardInst>();
            public AbilityDef[] abilities = new AbilityDef[3];
            public float[] abilityCooldowns = new float[3];
            public float mana;
            public int kos;
            public int deaths;
            public int livesLeft;
            public float respawn;
            public int xp;
            public int trophyDelta;
            public bool moveFrame;
            public bool attackFrame;
            public float botTimer;
            internal Unit princess;
            internal Unit engine;
            internal readonly HashSet<Unit> announced = new HashSet<Unit>();
            internal readonly HashSet<Projectile> announcedProjectiles = new HashSet<Projectile>();
        }

        internal class Unit
        {
            public byte id;
            public int team;
            public Seat owner;
            public UnitType type;
            public int defId;
            public int level;
            public V2 pos;
            public float hp, maxHp, speed, power;
            public float attackTimer;
            public Unit target;
            public V2? destination;
            public bool forceMove;
            public eUnitFacingDirection facing;
            public eSpineAnimationType animation;
            public float animationTimestamp;
            public bool hit;
            public ushort damageTaken;
            public int attackerId = -1;
            public bool dead;
            public float deathTimestamp;
            public float deathStateTime;
        }

        internal class Projectile
        {
            public byte id;
            public int defId;
            public int team;
            public Unit owner;
            public Unit target;
            public V2 pos;
            public eUnitFacingDirection facing;
            public float damage;
            public bool disposed;
        }

        class EndData
        {
            public int winningTeam;
            public bool finalKO;
            public bool timeLimitReached;
        }
    }
}
