/*
 * Shared enumerations for the game: selection and attack modes, item kinds and rarities, bosses,
 * debuffs, damage types, enemy move patterns, traps, potion effects, NPC roles and elite variants.
 * Other files switch on these values by name, and Weapon.cs keeps its own weapon enums.
 */
using UnityEngine;

public enum SelectType {Move, Attack, Interact }
public enum AttackType {Melee, Ranged }
public enum ItemType { Weapon, Boots, Active, Passive }
public enum ItemRarity { Common, Uncommon, Rare, Legendary }
public enum BossType { None, Fire, Spawn }

public enum ActiveItems {
    DamageRoom, DamageRange, Heal, Teleport, Shield, DamageIncrease, Hourglass, TeleportShop,
    Trap, Stun, Poison, Wall, Stealth, Pet, Swap, Invincible, d6, Fire, Confusion
    };

public enum Debuff { Poison, Corrosion, Stun, Pet, Confusion }
public enum DamageType { Physical, Attack, Magic, Poison, Fire,Shadow }
/// <summary>
/// UIMiscClick.OnButton acts directly on MedPack, the Card values and Potion. Any other value falls
/// through to its info-window branch.
/// </summary>
public enum MiscItems {
    Compass, Binoculos, Lockpick,
    // Misc 4
    Ankh, Bloody, GlassShield, HalfDamage,
    // Misc 8
    BrokenHourglass, Wallet, SkullBasher, Magnet,
    // Misc 12
    Nuclear, Clover, Lifesteal, Critical,
    // Misc 16
    Cheap, Poison, Corrosion, WoodenShield,
    // Misc 20
    Dash, Knockback, ArmorRed, ArmorWhite,
    // Misc 24
    ArmorGreen, HelmWhite, HelmRed, HelmGreen,
    // Misc 28
    PoisonGround, GroundTime, Watch, Sale,
    // Misc 32
    Stealth, Mana, Berserker, Splash,
    HeartFuel, HeartGold, HeartDouble, Heart, Shielding, MedPack, CardShop, CardGamble,
    CardShield, CardGold, CardConsumable, Key, FullDamage, HalfDamage1, Vision, MagnetFuel,
    BinoculosItem, SpikyShoes, KillingBlow, Aljava, Aghanim, CardWeapon, Potion,
    DragonBreath, Sacred, Combo, MoneyDamage, Gambler, ArrowExplode, Ankh2, Relic, Astral, ExplosiveGold,

    Sapling, SaplingRed, SaplingBlue, SaplingYellow
    };

public enum MovePattern { WaitMove, WaitMoveMove, Line, Static}
/// <summary>
/// Trap.UpdateTrap spawns flames only for Fire. A Spikes trap only swaps between its active and
/// disabled sprites.
/// </summary>
public enum TrapType { Spikes, Fire }
/// <summary>
/// UIMiscClick applies TakeDmg and Heal itself at one point each. All other effects go to
/// Player.UsePotion.
/// </summary>
public enum PotionEffect { Heal, IncreaseDmg, DecreaseDmg, IncreaseBlock, TakeDmg, Poison, DecreaseBlock }
public enum NPCType { Shop, Blacksmith, Enchanter, Gambler, Evil, Consumable }
public enum EliteType { None, Retaliate, Tank, Fast, Fuel }
