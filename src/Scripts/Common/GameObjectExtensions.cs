/*
 * Lets any GameObject call getChildGameObject as an instance method, passing both arguments
 * unchanged to CommonIncludes.getChildGameObject.
 */
using UnityEngine;

namespace game
{
    public static class GameObjectExtensions
    {
        public static GameObject getChildGameObject(this GameObject fromGameObject, string withName)
        {
            return CommonIncludes.getChildGameObject(fromGameObject, withName);
        }
    }
}
