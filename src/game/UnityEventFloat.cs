/*
 * A non-generic, serializable subclass of UnityEvent<float>, so a float event can be declared as a
 * serialized field.
 */
using UnityEngine.Events;

namespace game
{
    [System.Serializable]
    public class UnityEventFloat : UnityEvent<float>
    {
    }
}
