/*
 * Identifies level objects such as constructions, environment effects and swinging obstacles.
 * Values are implicit, counting from None = 0 in declaration order.
 */
namespace Assets.Scripts.Objects.LevelObjects
{
    public enum LevelObjectID
    {
        None,
        TireConstruction,
        LogConstruction,
        Traverse,
        FlowerPots,
        Trees,
        Crates,
        SteelConstruction1,
        SteelConstruction2,
        IceConstruction,

        /// <summary>
        /// Environment entries hold values 10 to 19; inserting a member anywhere shifts all later
        /// values, for example SpinnersTwo from 31.
        /// </summary>
        LavaEnvironment,
        CloudEnvironment,
        DustEnvironment,
        DustEnvironment2,
        ForestEnvironment,
        ForestRedEnvironment,
        BeesEnvironment,
        RainEnvironment,
        SnowEnvironment,
        FireSparksEnvironment,

        /// <summary>
        /// The swing and traverse entries that follow run from 20 (IceCubeHammerSwing) to 23
        /// (TraverseKoso).
        /// </summary>
        IceCubeHammerSwing,
        WoodHammerSwing,
        TraverseHammerSwing,
        TraverseKoso,


        LogsOnRopes,
        WoodenConcaveConstruction,

        WoodenRoofSwingLogs,
        SwingLog,
        WoodenCorners,
        SteelCorners,
        SpinnerMiddle,
        SpinnersTwo
    }
}
