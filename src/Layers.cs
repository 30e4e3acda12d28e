/// <summary>
/// Names the Unity layer indices the game uses and turns one into a bitmask for layer-filtered
/// queries.
/// </summary>
public class Layers
{
    public enum Layer
    {
        Default = 0,
        TransparentFX = 1,
        Ignore_Raycast = 2,
        Bultin_3 = 3,
        Water = 4,
        Builtin_5 = 5,
        Builtin_6 = 6,
        Builtin_7 = 7,
        Terrain = 8,
        Barrier = 9,
        Building = 10,
        Orc = 11,
        NonWalkableTerrain = 12,
        OverviewMap = 13,
        OverviewMapMarker = 14,
        TargetLimbs = 15,
        TargetBase = 16,
        Walkable = 17,
        NavAgent = 18,
        PlayerBow = 19,
        ScoreBar = 20,
        Menu = 21,
        T4MTerrain = 30
    }

    public static int Mask(Layer layer)
    {
        // Sets one bit per layer, so Orc (11) gives 1 << 11 = 2048. Masks can be OR-ed together to
        // combine layers.
        return 1 << (int)layer;
    }
}
