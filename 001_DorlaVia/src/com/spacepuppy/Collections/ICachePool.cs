/*
 * Pool contract that hands out instances of a reference type and takes them back.
 */
namespace com.spacepuppy.Collections {
	public interface ICachePool<T> where T : class
	{
        T GetInstance();
        void Release(T obj);
    }
}
