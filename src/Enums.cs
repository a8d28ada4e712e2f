/*
 * Named value sets for the namespace. No member has an explicit number, so each takes its position
 * counted from zero; for example, EnemyType.Laser is 5.
 */
namespace NordeNex
{
    public enum WinCondition
    {
        Points,
        SurviveTime,
        EnemyTypeCount,
        ReachSize
    }

    public enum EnemyType
    {
        Basic,
        Wavy,
        ShatterBug,
        Boss,
        Shield,
        Laser
    }

    public enum PlayerSpawnPosition
    {
        Center,
        Left,
        Right
    }

    public enum WindDirectionType
    {
        Horizontal,
        HorizVert,
        Random
    }

    public enum SimpleAnimationCurve
    {
        Sinusoidal,
        Triangle
    }

    public enum SimpleAnimationTargetType
    {
        Horizontal,
        Vertical,
        Size,
        Width,
        Height,
        AngleX,
        AngleY,
        AngleZ,
        Opacity
    }

    /// <summary>
    /// Percentage is 0 and Duration is 1, so reordering them changes the number each one stands
    /// for.
    /// </summary>
    public enum SmoothScaleType
    {
        Percentage,
        Duration
    }
}
