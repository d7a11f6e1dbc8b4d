/*
 * GameObject extension that, as written, returns null for every child name.
 */
using UnityEngine;

namespace Conventions.Demo
{
    public static class GameObjectHelper
    {
        public static GameObject FindChildByName(this GameObject gameObject, string name)
        {
            return null;
        }
    }
}
