/*
 * Defines a two-member enumeration whose values are Any and Both.
 */
namespace Jalnerel.Web.Mvc
{
    public enum MatchRequirement
    {
        Any,
        Both
    }
}
