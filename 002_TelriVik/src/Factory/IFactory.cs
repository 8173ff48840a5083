/*
 * A generic contract for objects that build a new T on request.
 */
namespace Factory
{
    public interface IFactory<T>
    {
        T Create();
    }
}
