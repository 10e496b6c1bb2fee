/*
 * Declares the enumerations that game objects use for creature states, AI modes, item, pickup and
 * powerup kinds, status effects, teleport points and similar choices. Status and Teleport are bit
 * flags whose members can be combined. All the others are plain values numbered from zero in
 * declaration order. PillarDMGState, PropType and ShopType have no access modifier, so they are
 * internal to the assembly.
 */
namespace LanneRia.GameObjects
{
    public enum BaseAI
    {
        stand,
        patrol,
        guard
    }

    /// <summary>
    /// Creature defensive actions
    /// </summary>
    public enum CreatureStateFight
    {
        none,
        attack,
        grapple,
        parry
    }

    /// <summary>
    /// Creature general states
    /// </summary>
    public enum CreatureStateGen
    {
        alive,
        hurt,
        dying,
        dead
    }

    /// <summary>
    /// Creature moving/movement states
    /// </summary>
    public enum CreatureStateMove
    {
        stand,
        walk,
        jump,
        crouch
    }

    /// <summary>
    /// To be used with objects and when checking how to handle objects.
    /// </summary>
    public enum CreatureType
    {
        enemyMelee,
        enemyRanged,
        enemyMageIce,
        enemyMageFire,
        enemyMagePoison,
        enemyWorm,
        player,
        boss,
        prop,
        attack,
        npc,
        trainingdummy,
        flying
    }

    //Direction
    public enum Dir
    {
        Up,
        Down,
        Left,
        Right,
        UpRight,
        DownRight,
        UpLeft,
        DownLeft
    }

    /// <summary>
    /// The nine points form a 3x3 grid declared row by row, so each value is row * 3 + column. For
    /// example, MidRight is 1 * 3 + 2 = 5 and LowerLeft is 2 * 3 + 0 = 6.
    /// </summary>
    public enum FloatingEnemyTargetingPoint
    {
        UpperLeft, UpperCenter, UpperRight,
        MidLeft, MidCenter, MidRight,
        LowerLeft, LowerCenter, LowerRight,
    }

    public enum GOType
    {
        other,
        creature,
        player,
        monster,
        projectile,
        pickup,
        backgroundAlpha,
        effect,
        interactable,
    }
    public enum HitsparkType
    {
        slash,
        pierce,
        smash,
        hit,
        special,
        other
    }

    public enum HorizMove
    {
        none,
        left,
        right
    }

    public enum InteractableObjectType
    {
        sign,
        checkpoint,
        altar,
        trigger,
        shopkeeper,
        other
    }
    public enum InteractionType
    {
        pressUp,
        pressDown,
        touchCollider,
        beInsideOfCollider,
        attackCollider,
    }
    /// <summary>
    /// The values are implicit, so inserting a member shifts every later value. ProTip is 20 now,
    /// and a new member added before it would make ProTip 21.
    /// </summary>
    public enum ItemEnum
    {
        /// <summary>
        /// Value 0 is the default for uninitialised fields.
        /// </summary>
        None,
        //Consumables
        PotionHealth,
        PotionStamina,
        PotionAntidote,
        PotionRevive,
        //Roleplay items
        Shield,
        Lantern,
        Axe,
        Boomerang,
        //Misc
        Exit, //Exit the shop
        //Skills go here
        SkillDashAir,
        SkillDashUltra,
        SkillDashDodge,
        SkillDashLight,
        SkillDashHeavy,
        SkillHeavyAir,
        SkillHeavyCombo,
        SkillRekka,
        SkillKick,
        SkillKickUltra,
        //the most important item
        ProTip,
    }
    public enum KittyCatAI
    {
        idle,
        move,
        sit
    }
    public enum LeverType
    {
        Activate,
        Toggle,
        Timed,
    }
    public enum LiquidType
    {
        water,
        magma
    }

    public enum MineType
    {
        Fire,
        Ice,
        Poison
    }

    public enum PickupM
    {
        none,
        floaty,
        gravity,
        food,
        preferred, //Set by creature
    }
    public enum PickupT
    {
        HP,
        STM,
        Coin,
        Food,
        Item,
        custom,
    }
    enum PillarDMGState
    {
        normal,
        scratched,
        damaged        
    }
    /// <summary>
    /// PowerupType is not a flags enum. All is just the last sequential value (21), not a
    /// combination of the other members.
    /// </summary>
    public enum PowerupType
    {
        None,
        Dash,
        Airdash,
        DashUltra,
        DashLight,
        DashHeavy,
        DashDodge,
        Groundpound,
        DoubleJump,
        WaterWalk,
        WaterBreath,
        Hammer,
        HammerAir,
        HammerCombo,
        Spear,
        SpearRekka,
        DiveKick,
        DiveKickUber,
        UpperCut,
        UpperSmash,
        DemonEyes,
        All
    }

    enum PropType
    {
        other,
        barrel,
        box,
        secret
    }

    enum ShopType
    {
        item,
        ability
    }

    /// <summary>
    /// Effects that can be applied to creatures.
    /// </summary>
    [System.Flags]
    public enum Status
    {//2^0, 2^1, 2^2...
        /// <summary>
        /// Normal is zero, meaning no status. HasFlag(Status.Normal) is true for every value, so
        /// test for it with ==.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Each status takes its own bit, so a creature can carry several at once. For example,
        /// Poison | Bleed is 1 + 32 = 33. A new member should use the next free bit, 1 &lt;&lt; 13.
        /// </summary>
        Poison = 1 << 0,
        Curse = 1 << 1,
        Rage = 1 << 2,
        Berserk = 1 << 3,
        Weakness = 1 << 4,
        Bleed = 1 << 5,
        Adrenaline = 1 << 6,
        Frozen = 1 << 7,
        Burn = 1 << 8,
        Vampire = 1 << 9,
        Paralyzed = 1 << 10,
        Immortal = 1 << 11,
        Bubbled = 1 << 12,
    }
    
    /// <summary>
    /// Flags, so several teleport points can be enabled together.
    /// </summary>
    [System.Flags]
    public enum Teleport
    {
        /// <summary>
        /// none is zero, so HasFlag(Teleport.none) is always true. Compare with == to check that no
        /// point is enabled.
        /// </summary>
        none = 0,
        /// <summary>
        /// Points combine with |. For example, left1 | right1 is 2 + 8 = 10, and all five together
        /// is 31.
        /// </summary>
        center = 1 << 0,
        left1 = 1 << 1,
        left2 = 1 << 2,
        right1 = 1 << 3,
        right2 = 1 << 4
    }
    public enum WaypointType
    {
        START,
        NORMAL,
        RELAX_BODY,
        TENSE_BODY,
        STOP,
        END
    }

    /// <summary>
    /// Room lamps
    /// </summary>
    public enum lampType
    {
        lamp,
        window,
        extra
    }
}
