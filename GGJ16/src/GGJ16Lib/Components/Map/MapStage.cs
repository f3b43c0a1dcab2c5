/*
 * Declares no members, so it holds no state or behaviour.
 */
namespace GGJ16Lib.Components.Map
{
    public class MapStage
    {
    }
}
