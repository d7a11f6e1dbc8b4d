/*
 * Nests a parameterless void delegate type inside an otherwise empty class.
 */
namespace Conventions.Examples
{
    public class MyClass
    {
        public delegate void AlarmEventHandler();
    }
}
