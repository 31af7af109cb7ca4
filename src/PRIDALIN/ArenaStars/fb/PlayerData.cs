// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using System;
using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// One player of a match as the multi server sends it in GameData.
/// ArenaTier, IsBot, AiLevel and AiReactionTime are named here by guess: no caller reads them
/// and the client always writes their defaults.
/// </summary>
public struct PlayerData : IFlatbufferObject
{
  /// <summary>
  /// The view over one player table. Each accessor maps slot n to vtable offset 4 + 2n: Id is slot
  /// 0 at 4, Team is slot 1 at 6, and so on up to AbilityButtons, slot 16 at 36.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static PlayerData GetRootAsPlayerData(ByteBuffer _bb) { return GetRootAsPlayerData(_bb, new PlayerData()); }
  /// <summary>
  /// The root table's position is the 32-bit offset at the buffer's Position plus that Position.
  /// </summary>
  public static PlayerData GetRootAsPlayerData(ByteBuffer _bb, PlayerData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public PlayerData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Absent numeric fields such as this one read as 0, the same value as an explicit 0.
  /// </summary>
  public uint Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }
  /// <summary>
  /// Team is stored as one signed byte.
  /// </summary>
  public sbyte Team { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetSbyte(o + __p.bb_pos) : (sbyte)0; } }
  public string Name { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetNameBytes() { return __p.__vector_as_arraysegment(8); }
  /// <summary>
  /// Hero and engine cards are nested tables reached through a stored offset. Each reads null when
  /// absent.
  /// </summary>
  public CardInst? HeroCardInst { get { int o = __p.__offset(10); return o != 0 ? (CardInst?)(new CardInst()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public CardInst? EngineCardInst { get { int o = __p.__offset(12); return o != 0 ? (CardInst?)(new CardInst()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  /// <summary>
  /// Element j is read at the vector start plus j*4 with no bounds check. Callers keep j below
  /// EquippedCardsLength, which is 0 when the vector is absent.
  /// </summary>
  public CardInst? EquippedCards(int j) { int o = __p.__offset(14); return o != 0 ? (CardInst?)(new CardInst()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int EquippedCardsLength { get { int o = __p.__offset(14); return o != 0 ? __p.__vector_len(o) : 0; } }
  public int ArenaTier { get { int o = __p.__offset(16); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// The only 8-byte field, read as an unsigned 64-bit value.
  /// </summary>
  public ulong Trophies { get { int o = __p.__offset(18); return o != 0 ? __p.bb.GetUlong(o + __p.bb_pos) : (ulong)0; } }
  public int ProfileIconId { get { int o = __p.__offset(20); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public uint PlayerLevel { get { int o = __p.__offset(22); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }
  /// <summary>
  /// Stored as one signed byte and cast to the enum, so a byte that matches no member still casts
  /// without error. An absent field reads Unknown.
  /// </summary>
  public ePlayerType PlayerType { get { int o = __p.__offset(24); return o != 0 ? (ePlayerType)__p.bb.GetSbyte(o + __p.bb_pos) : ePlayerType.Unknown; } }
  public bool IsBot { get { int o = __p.__offset(26); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public int AiLevel { get { int o = __p.__offset(28); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Unlike PlayerType, the play style is stored as a 4-byte int. An absent field reads None.
  /// </summary>
  public eAIPlayStyleType AiPlayStyle { get { int o = __p.__offset(30); return o != 0 ? (eAIPlayStyleType)__p.bb.GetInt(o + __p.bb_pos) : eAIPlayStyleType.None; } }
  /// <summary>
  /// An absent field reads 0.0f.
  /// </summary>
  public float AiReactionTime { get { int o = __p.__offset(32); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }
  /// <summary>
  /// The same offset-vector layout as EquippedCards, holding CardButtonData tables. It is bounded
  /// by CardButtonsLength.
  /// </summary>
  public CardButtonData? CardButtons(int j) { int o = __p.__offset(34); return o != 0 ? (CardButtonData?)(new CardButtonData()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int CardButtonsLength { get { int o = __p.__offset(34); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// The same layout again, holding AbilityButtonData tables. It is bounded by
  /// AbilityButtonsLength.
  /// </summary>
  public AbilityButtonData? AbilityButtons(int j) { int o = __p.__offset(36); return o != 0 ? (AbilityButtonData?)(new AbilityButtonData()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int AbilityButtonsLength { get { int o = __p.__offset(36); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// All strings, nested CardInst tables and vectors must be built before this call. Fields are
  /// added by width: the 8-byte Trophies first, then the 4-byte offsets, ints, uint and float, and
  /// finally the 1-byte IsBot, PlayerType and Team, which keeps padding inside the table small. The
  /// add order does not affect reading, because each Add call names its own slot.
  /// </summary>
  public static Offset<PlayerData> CreatePlayerData(FlatBufferBuilder builder,
      uint id = 0,
      sbyte team = 0,
      StringOffset nameOffset = default(StringOffset),
      Offset<CardInst> heroCardInstOffset = default(Offset<CardInst>),
      Offset<CardInst> engineCardInstOffset = default(Offset<CardInst>),
      VectorOffset equippedCardsOffset = default(VectorOffset),
      int arenaTier = 0,
      ulong trophies = 0,
      int profileIconId = 0,
      uint playerLevel = 0,
      ePlayerType playerType = ePlayerType.Unknown,
      bool isBot = false,
      int aiLevel = 0,
      eAIPlayStyleType aiPlayStyle = eAIPlayStyleType.None,
      float aiReactionTime = 0.0f,
      VectorOffset cardButtonsOffset = default(VectorOffset),
      VectorOffset abilityButtonsOffset = default(VectorOffset)) {
    // Reserves 17 slots, numbered 0 through 16. This count must be larger than the highest slot
    // any Add call uses.
    builder.StartObject(17);
    PlayerData.AddTrophies(builder, trophies);
    PlayerData.AddAbilityButtons(builder, abilityButtonsOffset);
    PlayerData.AddCardButtons(builder, cardButtonsOffset);
    PlayerData.AddAiReactionTime(builder, aiReactionTime);
    PlayerData.AddAiPlayStyle(builder, aiPlayStyle);
    PlayerData.AddAiLevel(builder, aiLevel);
    PlayerData.AddPlayerLevel(builder, playerLevel);
    PlayerData.AddProfileIconId(builder, profileIconId);
    PlayerData.AddArenaTier(builder, arenaTier);
    PlayerData.AddEquippedCards(builder, equippedCardsOffset);
    PlayerData.AddEngineCardInst(builder, engineCardInstOffset);
    PlayerData.AddHeroCardInst(builder, heroCardInstOffset);
    PlayerData.AddName(builder, nameOffset);
    PlayerData.AddId(builder, id);
    PlayerData.AddIsBot(builder, isBot);
    PlayerData.AddPlayerType(builder, playerType);
    PlayerData.AddTeam(builder, team);
    // Closes the table. Any field left at its default was skipped and reads back through its
    // accessor's absent path.
    return PlayerData.EndPlayerData(builder);
  }

  /// <summary>
  /// Opens the table for callers that add fields one at a time. The same rules apply: children
  /// first, then Add calls, then EndPlayerData.
  /// </summary>
  public static void StartPlayerData(FlatBufferBuilder builder) { builder.StartObject(17); }
  /// <summary>
  /// Each Add call passes its slot index and default value. A value equal to the default is not
  /// written unless the builder's ForceDefaults is set.
  /// </summary>
  public static void AddId(FlatBufferBuilder builder, uint id) { builder.AddUint(0, id, 0); }
  public static void AddTeam(FlatBufferBuilder builder, sbyte team) { builder.AddSbyte(1, team, 0); }
  public static void AddName(FlatBufferBuilder builder, StringOffset nameOffset) { builder.AddOffset(2, nameOffset.Value, 0); }
  public static void AddHeroCardInst(FlatBufferBuilder builder, Offset<CardInst> heroCardInstOffset) { builder.AddOffset(3, heroCardInstOffset.Value, 0); }
  public static void AddEngineCardInst(FlatBufferBuilder builder, Offset<CardInst> engineCardInstOffset) { builder.AddOffset(4, engineCardInstOffset.Value, 0); }
  public static void AddEquippedCards(FlatBufferBuilder builder, VectorOffset equippedCardsOffset) { builder.AddOffset(5, equippedCardsOffset.Value, 0); }
  /// <summary>
  /// Elements are added from last to first because the builder writes from back to front, so the
  /// vector reads in array order.
  /// </summary>
  public static VectorOffset CreateEquippedCardsVector(FlatBufferBuilder builder, Offset<CardInst>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// Starts a vector of numElems 4-byte offsets. The caller adds them in reverse and then calls
  /// EndVector.
  /// </summary>
  public static void StartEquippedCardsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddArenaTier(FlatBufferBuilder builder, int arenaTier) { builder.AddInt(6, arenaTier, 0); }
  public static void AddTrophies(FlatBufferBuilder builder, ulong trophies) { builder.AddUlong(7, trophies, 0); }
  public static void AddProfileIconId(FlatBufferBuilder builder, int profileIconId) { builder.AddInt(8, profileIconId, 0); }
  public static void AddPlayerLevel(FlatBufferBuilder builder, uint playerLevel) { builder.AddUint(9, playerLevel, 0); }
  /// <summary>
  /// The enum is narrowed to a signed byte to match the single-byte read in PlayerType.
  /// </summary>
  public static void AddPlayerType(FlatBufferBuilder builder, ePlayerType playerType) { builder.AddSbyte(10, (sbyte)playerType, 0); }
  public static void AddIsBot(FlatBufferBuilder builder, bool isBot) { builder.AddBool(11, isBot, false); }
  public static void AddAiLevel(FlatBufferBuilder builder, int aiLevel) { builder.AddInt(12, aiLevel, 0); }
  /// <summary>
  /// The play style is widened to a 4-byte int, matching the GetInt read in AiPlayStyle.
  /// </summary>
  public static void AddAiPlayStyle(FlatBufferBuilder builder, eAIPlayStyleType aiPlayStyle) { builder.AddInt(13, (int)aiPlayStyle, 0); }
  public static void AddAiReactionTime(FlatBufferBuilder builder, float aiReactionTime) { builder.AddFloat(14, aiReactionTime, 0.0f); }
  public static void AddCardButtons(FlatBufferBuilder builder, VectorOffset cardButtonsOffset) { builder.AddOffset(15, cardButtonsOffset.Value, 0); }
  /// <summary>
  /// Built the same way as CreateEquippedCardsVector: reverse order, 4-byte offsets.
  /// </summary>
  public static VectorOffset CreateCardButtonsVector(FlatBufferBuilder builder, Offset<CardButtonData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartCardButtonsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddAbilityButtons(FlatBufferBuilder builder, VectorOffset abilityButtonsOffset) { builder.AddOffset(16, abilityButtonsOffset.Value, 0); }
  /// <summary>
  /// Built the same way for AbilityButtonData offsets.
  /// </summary>
  public static VectorOffset CreateAbilityButtonsVector(FlatBufferBuilder builder, Offset<AbilityButtonData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartAbilityButtonsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  /// <summary>
  /// Closes the table opened by StartPlayerData and returns its offset, ready for
  /// CreatePlayerDataVector in GameData.
  /// </summary>
  public static Offset<PlayerData> EndPlayerData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<PlayerData>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
