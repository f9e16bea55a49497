/*
 * Wraps a payload of any type T in the public field js, which holds default(T) until assigned.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagResponse<T>
    {
        public T js;

        public MagResponse()
        {
        }
    }
}
