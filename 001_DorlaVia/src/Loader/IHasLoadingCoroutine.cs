/*
 * Lets a caller run an object's loading coroutine and poll its progress as a float.
 */
using System.Collections;

namespace DorlaVia.Loader
{
    public interface IHasLoadingCoroutine
    {
        IEnumerator LoadingCoroutine();
        float GetLoadingProgress();
    }
}
