/*
 * Holds an enum with no members, so only casts give it values.
 */
namespace Conventions.Examples
{
    public enum ErrorCode
    {
    }
}
