/*
 * Foo holds a Bar and a MyClass alarm-handler delegate and offers a six-argument Make; Alert is
 * constructed from an error code and a message.
 */
using Conventions.Examples;

namespace Conventions.Demo
{
    public class Foo
    {
        public Bar Bar;
        public MyClass.AlarmEventHandler AlarmEvent;

        public void Make(int i, bool a, Bar b, float j, AbstractClass c, string s)
        {
        }
    }

    public class Alert
    {
        public Alert(ErrorCode errorCode, string errorMessage)
        {
            
        }
    }
}
