using System;

public enum PCState { NotReady, Standby, Reserved, WaitBilling, InUse, MatiListrik }

public enum SatpamState { NotHired, Idle, Unpaid, WalkBack, RunToBomber, HitBomber, Sleeping }

public enum TeknisiInternetState { Standby, WalkToRouter, Fixing, Exit, Idle }

public enum MayorBossState { WalkToPlayer, HittingPlayer, WalkToDefend, Defend, Dance, Dead }

public enum QuestNPCType { Satpam, Listrik, Emak, Story, Shaman }

/// <summary>
/// One bit per tag, so an object can carry several; some callers test with HasFlag, some with ==.
/// </summary>
[Flags]
public enum EntityEnum
{
    NoSave = 1 << 0,
    RecycleArea = 1 << 1,
    WishingWell = 1 << 2,
    StolenItem = 1 << 3,
    Toolbox = 1 << 4,
    Pentungan = 1 << 5,
    Sendal = 1 << 6,
    Mangkok = 1 << 7,
    BlackMarket = 1 << 8,
    Kamera = 1 << 9,
    Salt = 1 << 10,
    Disco = 1 << 11
}

/// <summary>
/// One-off content added by game updates; the names are stored in PlayerSaveData.ListUpdates.
/// </summary>
public enum UpdateID { MiawAugGelas2, WindahPoster, HadiahAndy, WarnetRival, FirstTimePenjara }

public enum AdType { Money, Paint, Casino, Jail, Basketball, Recycle, WishingWell, FreeMoney, FreeDekor, Midnight }

public enum ColorType { Skin, Hair, Custom }

/// <summary>
/// The shop tabs, in the order of ShopInstance's item lists.
/// </summary>
public enum CategoryShop { Casing, Monitor, Keyboard, Meja, Mouse, Bangku, Decoration }

public enum SoundType { SFX, BGM }

/// <summary>
/// Also the index into every per-language string list: 0 English, 1 Indonesian.
/// </summary>
public enum Language { English = 0, Indonesia = 1 }

public enum RewardType { Lose, Zonk, Medium, High, Dangerous }

/// <summary>
/// CasinoManager.ShowCasinoWindow casts a button's int to this, so the values are fixed.
/// </summary>
public enum CasinoType { Money = 0, PC = 1 }
