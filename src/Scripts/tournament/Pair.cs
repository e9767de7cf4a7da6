/*
 * A mutable holder for two values of any types, with public writable First and Second fields.
 */
namespace tournament
{
    public class Pair<T, U>
    {
        public T First;
        public U Second;

        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }
    }
}
