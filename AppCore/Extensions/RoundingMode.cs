/*
 * How ToNearestMinuteInterval snaps a time; Round goes up from halfway.
 */
namespace AppCore.Extensions
{
    public enum RoundingMode
    {
        Down,
        Up,
        Round
    }
}
