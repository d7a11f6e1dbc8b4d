/*
 * Two plain data holders: GM references an SM, which stores one float.
 */
namespace Conventions.Demo
{
    public class SM
    {
        public float Vlm;
    }
    public class GM
    {
        public SM SM;
    }
}
