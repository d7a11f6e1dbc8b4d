/*
 * Unity component type with a single constructor that takes a boolean argument.
 */
using UnityEngine;

namespace Conventions.Demo
{
    public class AbstractClass : MonoBehaviour
    {
        public AbstractClass(bool myParameter)
        {
            
        }
    }
}
