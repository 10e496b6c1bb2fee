namespace LanneRia
{
    #region Rooms/World elements
    /// <summary>
    /// Type of door and where it leads
    /// </summary>
    public enum DoorType
    { left, right , up, down
    }
    /// <summary>
    /// Type of room terrain
    /// </summary>
    public enum RoomType
    {
        friendly,
        hostile,
        checkpoint,
        boss
    }
    #endregion Rooms/World elements

    /// <summary>
    /// State of attack pattern used by enemies
    /// </summary>
    public enum AtkPatternState
    {
        unstarted,
        initialize,
        update,
        ended,
        dead
    }

    #region Attacks
    //So... adding AND operating on a class enum is painful, but flags aren't... so let's use flags.
    [System.Flags]
    public enum AFlag
    {
        /// <summary>
        /// Zero means no flags, so HasFlag(empty) is always true. Test against empty with ==.
        /// </summary>
        empty = 0, //I don't know about such things like setting a flag to 0, but eh!
        /// <summary>
        /// Each flag is a separate bit so they can be combined. Keep new values as the next power
        /// of two.
        /// </summary>
        unblockable = 1 << 0,
        cancelable = 1 << 1,
        air = 1 << 2,
        grapple = 1 << 3,
        queueable = 1 << 4,
        finisher = 1 << 5,
        canJump = 1 << 6,
        guardbreaker = 1 << 7,
        risky = 1 << 8,
        blocksalldir = 1 << 9,
        critical = 1 << 10,
        no_blood = 1 << 11,
        uninterruptable = 1 << 12,
        friendlyfire = 1 << 13,
        allowDashCancel = 1 << 14,
        allowJumpCancel = 1 << 15,
        pushback = 1 << 16,
        no_push = 1 << 17,
        spikesOnHit = 1 << 18,
    }
    /// <summary>
    /// Used in the parry system.
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// Explicit values, not in declaration order. Keep them if they are stored or compared
        /// numerically.
        /// </summary>
        none = 7,
        normal = 5,
        chip = 6,   //balance dmg unneffected
        grapple = 3,
        trap = 0,
        parry = 1,  //progress in initial dmg modification
        block = 2,  //regress in initial dmg modification
        critical = 4//flat balance damage bonus, meaning it only works if the attack has a balance dmg (to not break counter/parry system)
    }
    /// <summary>
    /// Default what you'd expect from a slash type attack, pierce and blunt.
    /// </summary>
    public enum AttackElement
    {
        Slash,
        Pierce,
        Blunt,
        Fire,
        Electricity,
        Ice,
        Poison,
        Paralyze,
        Curse,
        Weakness,
        Bleed,
        None
    }
    public enum AttackFrame
    {
        none,
        normal,
        startup,
        recover,
        stun
    }
    /// <summary>
    /// Default what you'd expect from a standard fight of humans. 
    /// </summary>
    public enum AttackHeight
    {
        Medium,
        Other,
        High,
        Low,
        Air,
        Overhead,
        None
    }
    public enum FollowUpType
    {
        /// <summary>
        /// Numeric values are explicit; keep them stable.
        /// </summary>
        None = 0,
        SkipRecoveryToStartup = 1,
        SkipRecoveryToNormal = 2,
        SkipAnyToStartup = 3,
        SkipAnyToNormal = 4,
        SkipAll = 5
    }
    #endregion

    public enum FontOffset
    {
        None,
        CenterLeft,
        CenterRight,
        CenterXLeft,
        CenterXRight,
        CenterYUp,
        CenterYDown,
        MoveLeft,
        MoveRight,
        MoveXLeft,
        MoveXRight,
        MoveYUp,
        MoveYDown,
    }

    public enum GameStatus
    {
        splash,
        loading,
        menu,
        game,
        pause,
        inventory
    }

    public enum InventoryState
    { Map, Subs, Skills }

    public enum MenuState
    {
        mainMenu,
        loadsave,
        options,
        controls,
        resetControls,
        settingKey,
        settingResolution,
        credits,
        question,
        scanline,
        quickswap,
        intro
    }
    
    /// <summary>
    /// Used for mouse input
    /// </summary>
    public enum MouseButtons
    {
        None,
        Left,
        Right,
        Middle,
        Back,
        Forward
    }

    public enum Platform
    {
        Windows,
        Linux,
        Mac
    }
    
    public enum SplashState { fadeIn, stay, fadeOut, finished }
}
