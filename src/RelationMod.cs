using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Модификатор отношений (передает модификаторы, характеризующие отношения двух игроков)
/// </summary>
[System.Serializable]
public class RelationMod: iSaver, ISerializable
{
    // Serialization fields/properties
    private const string FIRST_PLAYER_ID = "FIRST_PLAYER_ID";
    private const string SECOND_PLAYER_ID = "SECOND_PLAYER_ID";

    private const string ENEMY_FRIEND_ENUM = "ENEMY_FRIEND_ENUM";
    private const string RELATION_DYNAMIC = "RELATION_DYNAMIC";

    // Non serializable fields/properties
    private const string IN_BLOCK = "IN_BLOCK";
    private const string SAME_CULTURE = "SAME_CULTURE";
    private const string SAME_CIVILIZATION = "SAME_CIVILIZATION";
    private const string CORE_PROVINCES = "CORE_PROVINCES";
    private const string ENEMY_FRIEND = "ENEMY_FRIEND";
    private const string DEMOCRACY_TO_OTHER = "DEMOCRACY_TO_OTHER";
    private const string HIGHT_MILITARISM = "HIGHT_MILITARISM";
    private const string BETWEEN_BLOCK_LEADERS = "BETWEEN_BLOCK_LEADERS";
    private const string TO_LIBERATOR = "TO_LIBERATOR";
    private const string HISTORIC_ENEMY_FRIEND = "HISTORIC_ENEMY_FRIEND";
    private const string STOCK_EXCHANGE = "STOCK_EXCHANGE";
    private const string TO_OLD_OWNER = "TO_OLD_OWNER";
    private const string CONECTED_BY_LAND = "CENECTED_BY_LAND";
    private const string IN_WAR = "IN_WAR";
    private const string ALIANCE_IN_WAR = "ALIANCE_IN_WAR";
    private const string  HIGHT_WARMONGER  = "HIGHT_WARMONGER";
    private const string BLOCK_SPY_OPERATION = "BLOCK_SPY_OPERATION";
    private const string LAST_TIME_CRITICAL_RELATIONS_EVENT = "LAST_TIME_CRITICAL_RELATIONS_EVENT";

    /// <summary>
    /// Both players must be non-null, since their IDs are read right away. Every modifier starts at
    /// 0, so a new pair scores 50 before any per-player bonuses are added.
    /// </summary>
    public RelationMod(GlobalPlayer playerA, GlobalPlayer playerB)
    {
        FirstPlayer = playerA;
        FirstPlayerID = FirstPlayer.ID;

        SecondPlayer = playerB;
        SecondPlayerID = SecondPlayer.ID;

        // One slot per ModifierType value. GetMod and SetMod index by the enum's integer value, so
        // enum values must stay 0..N-1 with no gaps, or indexing breaks.
        int count = System.Enum.GetNames(typeof(ModifierType)).Length;
        for(int i = 0 ; i < count ; i++)
		{
			mods.Add(0.0f);
		}
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RelationMod"/> class.
    /// </summary>
    /// <param name="info">Info.</param>
    /// <param name="context">Context.</param>
    public RelationMod(SerializationInfo info, StreamingContext context)
    {
        // Let put all serilizable values
        int count = System.Enum.GetNames(typeof(ModifierType)).Length;
        // Only the IDs, the dynamic part and the last-event time go through ISerializable; every
        // other modifier comes back as 0, and the players stay unset.
        for(int i = 0 ; i < count ; i++)
            {
                mods.Add(0.0f);
            }

        this.FirstPlayerID = info.GetInt32(FIRST_PLAYER_ID);
        this.SecondPlayerID = info.GetInt32(SECOND_PLAYER_ID);
        this.RelationDyn = info.GetSingle(RELATION_DYNAMIC);
        this.LastTimeCriticalRelationEvent = info.GetInt32(LAST_TIME_CRITICAL_RELATIONS_EVENT);
    }

    /// <summary>
    /// This constructor leaves the mods list empty, so any mod access throws until LoadObject fills
    /// it; LoadState on such an instance reads nothing.
    /// </summary>
    public RelationMod() { }

    /// <summary>
    /// Holds one value per modifier, indexed by ModifierType; its length is the same as the enum's
    /// length in every constructor that fills it.
    /// </summary>
    private List<float> mods = new List<float>();

    /// <summary>
    /// Модификаторы типов отношений
    /// </summary>
    public enum ModifierType
    {
        /// <summary>
        /// Изменения отношений из-за событий
        /// </summary>
        Dynamic = 0,

        /// <summary>
        /// Отношение из-за принадлежаности блокам (враждебным и дружественным)
        /// </summary>
        Block = 1,

        /// <summary>
        /// Отношение из-за принадлежаности странам, с враждебными/дружественными отношениями
        /// </summary>
        EnemyFriend = 2,

        /// <summary>
        /// Культурные сходства
        /// </summary>
        Culture = 3,

        /// <summary>
        /// Цивилизационные сходства
        /// </summary>
        Civlization = 4,

        /// <summary>
        /// Принадлежность провинций соседа к ядру одной из стран-игроков
        /// </summary>
        CoreProvince = 5,

        DemocracyOthers = 6,

        HightMilitarism = 7,
        
        /// <summary>
        /// Отношения из-за торговли каждой из стран
        /// </summary>
        Trade = 8,

        /// <summary>
        /// Отношения из-за одной из стран в войне
        /// </summary>
        InWar = 9,

        /// <summary>
        /// Отношения двух стран, воюющих друг с другом со стороны их недружественных альянсов
        /// </summary>
        AlianceInWar = 10,

        /// <summary>
        /// Отношения двух стран получают бонус из-за агрессивности одной из них
        /// </summary>
        HightBadBoy = 11,

        /// <summary>
        /// Отношения между лидерами (враждебными) блоков
        /// </summary>
        BetweenLeaders = 12,

        /// <summary>
        /// Отношения между страной, которой помогают освободиться и страной, имеющей союз с освобождаемой страной
        /// </summary>
        ToLiberator = 13,

        /// <summary>
        /// Historic Enemy/Friend mod
        /// </summary>
        HistoricEnemyFriend = 14,

        /// <summary>
        /// Оne more friendship mod
        /// </summary>
        ToLiberatedCountryOldOwner = 15,

        /// <summary>
        /// Stock exchange
        /// </summary>
        StockExchange = 16,

        /// <summary>
        /// Block spy operation
        /// </summary>
        BlockSpyOperation = 17,
        
        /// <summary>
        /// These two modifiers and Dynamic have no dedicated field in the binary block; they are
        /// restored only by the trailing loop over all slots.
        /// </summary>
        BlockDynamic = 18,
        RelationWithAll = 19
    }

    /// <summary>
    /// Текущие показатели модификаторов отношений
    /// </summary>
    private float GetMod(ModifierType type)
    {
        return this.mods[(int)type];
    }

    private int firstPlayerID;
    public int FirstPlayerID
    {
        get
        {
            return this.firstPlayerID;
        }
        set
        {
            this.firstPlayerID = value;
        }
    }

    private int secondPlayerID;
    public int SecondPlayerID
    {
        get
        {
            return this.secondPlayerID;
        }
        set
        {
            this.secondPlayerID = value;
        }
    }

    private GlobalPlayer firstPlayer;
    /// <summary>
    /// Первый игрок
    /// </summary>
    public GlobalPlayer FirstPlayer
    {
        get
        {
            return this.firstPlayer;
        }
        set
        {
            this.firstPlayer = value;
        }
    }

    private GlobalPlayer secondPlayer;
    /// <summary>
    /// Второй игрок
    /// </summary>
    public GlobalPlayer SecondPlayer
    {
        get
        {
            return this.secondPlayer;
        }
        set
        {
            this.secondPlayer = value;
        }
    }

    private RelationManager.EnemyFriend enemyFriend;
    /// <summary>
    /// Характер отношений: ВРАЖДЕБНОСТЬ/ДРУЖЕСТВО/НЕЙТРАЛИТЕТ
    /// </summary>
    public RelationManager.EnemyFriend EnemyFriend
    {
        get
        {
            return this.enemyFriend;
        }
        set
        {
            this.enemyFriend = value;
        }
    }

    /// <summary>
    /// Динамическая часть отношений
    /// </summary>
    public float RelationDyn
    {
        get
        {
            return GetMod(ModifierType.Dynamic);
        }
        set
        {
            SetMod(ModifierType.Dynamic, value);
        }
    }

    /// <summary>
    /// Часть отношений по принадлежности игроков к союзам
    /// </summary>
    public float RelationBlock
    {
        get
        {
            return GetMod(ModifierType.Block);
        }
        set
        {
            SetMod(ModifierType.Block, value);
        }
    }

    /// <summary>
    /// Часть отношений по принадлежности игроков к союзам (динамическая часть)
    /// </summary>
    public float RelationBlockDynamic
    {
        get
        {
            return GetMod(ModifierType.BlockDynamic);
        }
        set
        {
            SetMod(ModifierType.BlockDynamic, value);
        }
    }

    /// <summary>
    /// Часть отношений по культуре
    /// </summary>
    public float SameCultureMod
    {
        get
        {
            return GetMod(ModifierType.Culture);
        }
        set
        {
            SetMod(ModifierType.Culture, value);
        }
    }

    /// <summary>
    /// Часть отношений по цивилизациям
    /// </summary>
    public float SameCivilMod
    {
        get
        {
            return GetMod(ModifierType.Civlization);
        }
        set
        {
            SetMod(ModifierType.Civlization, value);
        }
    }

    /// <summary>
    /// Часть отношений по провинциям ядра
    /// </summary>
    public float CoreToProvinceMod
    {
        get
        {
            return GetMod(ModifierType.CoreProvince);
        }
        set
        {
            SetMod(ModifierType.CoreProvince, value);
        }
    }

    /// <summary>
    /// Часть отношений из-за враждебности
    /// </summary>
    public float EnemyFriendMod
    {
        get
        {
            return GetMod(ModifierType.EnemyFriend);
        }
        set
        {
            SetMod(ModifierType.EnemyFriend, value);
        }
    }

    /// <summary>
    /// Часть отношений по демократии
    /// </summary>
    public float DemocracyToOtherMod
    {
        get
        {
            return GetMod(ModifierType.DemocracyOthers);
        }
        set
        {
            SetMod(ModifierType.DemocracyOthers, value);
        }
    }

    public float HightMilitarismMod
    {
        get
        {
            return GetMod(ModifierType.HightMilitarism);
        }
        set
        {
            SetMod(ModifierType.HightMilitarism, value);
        }
    }

    /// <summary>
    /// Часть отношений по выгоде торговать друг с другом
    /// </summary>
    public float TradeRelationMod
    {
        get
        {
            return GetMod(ModifierType.Trade);
        }
        set
        {
            SetMod(ModifierType.Trade, value);
        }
    }

    public float InWarMod
    {
        get
        {
            return GetMod(ModifierType.InWar);
        }
        set
        {
            SetMod(ModifierType.InWar, value);
        }
    }

    public float AlianceAtWarMod
    {
        get
        {
            return GetMod(ModifierType.AlianceInWar);
        }
        set
        {
            SetMod(ModifierType.AlianceInWar, value);
        }
    }

    public float HightBadBoyMod
    {
        get
        {
            return GetMod(ModifierType.HightBadBoy);
        }
        set
        {
            SetMod(ModifierType.HightBadBoy, value);
        }
    }
    
    public float BetweenBlockLeadersMod
    {
        get
        {
            return GetMod(ModifierType.BetweenLeaders);
        }
        set
        {
            SetMod(ModifierType.BetweenLeaders, value);
        }
    }

    public float ToCountryLiberator
    {
        get
        {
            return GetMod(ModifierType.ToLiberator);
        }
        set
        {
            SetMod(ModifierType.ToLiberator, value);
        }
    }

    public float HistoricEnemyFriend
    {
        get
        {
            return GetMod(ModifierType.HistoricEnemyFriend);
        }
        set
        {
            SetMod(ModifierType.HistoricEnemyFriend, value);
        }
    }

    public float StockExchangeMod
    {
        get
        {
            return GetMod(ModifierType.StockExchange);
        }
        set
        {
            SetMod(ModifierType.StockExchange, value);
        }
    }

    public float ToLiberatedCountryOldOwner
    {
        get
        {
            return GetMod(ModifierType.ToLiberatedCountryOldOwner);
        }
        set
        {
            SetMod(ModifierType.ToLiberatedCountryOldOwner, value);
        }
    }

    public float BlockSpyOperation
    {
        get
        {
            return GetMod(ModifierType.BlockSpyOperation);
        }
        set
        {
            SetMod(ModifierType.BlockSpyOperation, value);
        }
    }
    
    /// <summary>
    /// Defines if countries are conected by land (neighbors)
    /// </summary>
    public bool IsConnectedByLand { get; set; }
    
    /// <summary>
    /// Модификатор для общего отношения страны ко всем другим странам
    /// </summary>
    public float RelationWithAll
    {
        get
        {
            return GetMod(ModifierType.RelationWithAll);
        }
        set
        {
            SetMod(ModifierType.RelationWithAll, value);
        }
    }

    /// <summary>
    /// The last time critical relations event was received
    /// </summary>
    public int LastTimeCriticalRelationEvent { get; set; }

    /// <summary>
    /// Change modificator's value
    /// </summary>
    private void SetMod(ModifierType type,float value)
    {
        this.mods[(int)type] = value;
    }

    /// <summary>
    /// Запускает сохраняемое отношений между странами
    /// </summary>
    public void StartNew()
    {

    }

    /// <summary>
    /// Записывает все модификаторы отношений в двоичный поток
    /// </summary>
    /// <param name="bw">Поток, куда записывается состояние</param>
    public void SaveState(System.IO.BinaryWriter bw)
    {
        // Writes the enemy/friend value and then every slot in enum order; LoadState reads them
        // back in the same order and relies on the list already having that length.
        bw.Write((int)this.enemyFriend);
        for(int i = 0 ; i < this.mods.Count ; i++)
        {
            bw.Write(this.mods[i]);
        }
    }

    /// <summary>
    /// Загружает все модификаторы отношений из бинарного потока
    /// </summary>
    /// <param name="br">Поток, с данными о состоянии</param>
    public void LoadState(System.IO.BinaryReader br)
    {
        this.enemyFriend = (RelationManager.EnemyFriend)br.ReadInt32();
        for(int i = 0 ; i < this.mods.Count ; i++)
        {
            this.mods[i] = br.ReadSingle();
        }
    }

    /// <summary>
    /// The score is 50 plus every modifier, plus each player's modifier toward all others when both
    /// players are known, clamped to 0..100. Example: mods summing to -70 give -20, clamped to 0.
    /// The setter ignores any value.
    /// </summary>
    public float Relation
    {
        get
        {
            // Полное значение всех отношений
            float relation = RelationManager.BASE_RELATION;

            for(int i = 0; i < this.mods.Count; i++)
            {
                relation += this.mods[i];
            }

            if(this.firstPlayer != null && this.secondPlayer != null)
            {
                relation += this.firstPlayer.RelationModificators.RelationModifierWithAll;
                relation += this.secondPlayer.RelationModificators.RelationModifierWithAll;
            }

            // Clamping means several large negative modifiers all give 0, so pairs at the floor
            // cannot be ranked against each other.
            return Mathf.Clamp (relation, RelationManager.MIN_RELATION, RelationManager.MAX_RELATION);
        }
        set
        {
        }
    }

    /// <summary>
    /// Copies from other into this, not the other way, and only the dynamic part and the last-event
    /// time.
    /// </summary>
    public void CopyTo(RelationMod other)
    {
        this.RelationDyn = other.RelationDyn;
        this.LastTimeCriticalRelationEvent = other.LastTimeCriticalRelationEvent;
    }

    /// <summary>
    /// Requires an instance built with the parameterless constructor; on an instance that already
    /// has slots, this appends a second set and the final loop reads twice as many floats.
    /// </summary>
    internal void LoadObject(System.IO.BinaryReader reader)
    {
        // mods must be added because of reding into them below
        int count = System.Enum.GetNames(typeof(ModifierType)).Length;
        for(int i = 0 ; i < count ; i++)
        {
            this.mods.Add(0.0f);
        }

        // The fields are read in exactly the order SaveObject writes them; any reordering or
        // insertion must be made in both methods together.
        this.FirstPlayerID = reader.ReadInt32();
        this.SecondPlayerID = reader.ReadInt32();

        // Players are resolved from the IDs, so countries must already be loaded before relations
        // are.
        this.FirstPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(this.FirstPlayerID);
        this.SecondPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(this.SecondPlayerID);

        this.EnemyFriend = (RelationManager.EnemyFriend)reader.ReadInt32();
        this.RelationDyn = reader.ReadSingle();
        this.LastTimeCriticalRelationEvent = reader.ReadInt32();

        this.RelationBlock = reader.ReadSingle();

        this.SameCultureMod = reader.ReadSingle();
        this.SameCivilMod = reader.ReadSingle();
        this.CoreToProvinceMod = reader.ReadSingle();
        this.EnemyFriendMod = reader.ReadSingle();
        this.DemocracyToOtherMod = reader.ReadSingle();
        this.HightMilitarismMod = reader.ReadSingle();
        this.BetweenBlockLeadersMod = reader.ReadSingle();
        this.ToCountryLiberator = reader.ReadSingle();
        this.HistoricEnemyFriend = reader.ReadSingle();
        this.StockExchangeMod = reader.ReadSingle();
        this.ToLiberatedCountryOldOwner = reader.ReadSingle();
        this.IsConnectedByLand = reader.ReadBoolean();
        this.InWarMod = reader.ReadSingle();
        this.AlianceAtWarMod = reader.ReadSingle();
        this.HightBadBoyMod = reader.ReadSingle();
        // After the named fields, every slot is read again in enum order. This overwrites the
        // values just read with the trailing copy, which also covers BlockDynamic, RelationWithAll
        // and the rest.
        for(int i = 0 ; i < this.mods.Count ; i++)
        {
            this.mods[i] = reader.ReadSingle();
        }
    }

    #region ISerializable implementation

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Here we should store scalar values
        info.AddValue(FIRST_PLAYER_ID, this.FirstPlayerID);
        info.AddValue(SECOND_PLAYER_ID, this.SecondPlayerID);
        info.AddValue(RELATION_DYNAMIC, this.RelationDyn);
        info.AddValue(LAST_TIME_CRITICAL_RELATIONS_EVENT, this.LastTimeCriticalRelationEvent);
    }

    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        // The layout is: two IDs, the enemy/friend value, the dynamic part, the last-event time,
        // the named floats with the land flag between them, then all slots in enum order. Adding a
        // ModifierType value changes the trailing length, so older data no longer lines up.
        writer.Write(this.FirstPlayerID);
        writer.Write(this.SecondPlayerID);

        writer.Write((int)this.EnemyFriend);
        writer.Write(this.RelationDyn);
        writer.Write(this.LastTimeCriticalRelationEvent);

        writer.Write(this.RelationBlock);

        writer.Write(this.SameCultureMod);
        writer.Write(this.SameCivilMod);
        writer.Write(this.CoreToProvinceMod);
        writer.Write(this.EnemyFriendMod);
        writer.Write(this.DemocracyToOtherMod);
        writer.Write(this.HightMilitarismMod);
        writer.Write(this.BetweenBlockLeadersMod);
        writer.Write(this.ToCountryLiberator);
        writer.Write(this.HistoricEnemyFriend);
        writer.Write(this.StockExchangeMod);
        writer.Write(this.ToLiberatedCountryOldOwner);
        writer.Write(this.IsConnectedByLand);
        writer.Write(this.InWarMod);
        writer.Write(this.AlianceAtWarMod);
        writer.Write(this.HightBadBoyMod);
        for(int i = 0 ; i < this.mods.Count ; i++)
        {
            writer.Write(this.mods[i]);
        }
    }
    #endregion
}
