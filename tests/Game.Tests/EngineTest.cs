using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: each test starts on a fresh engine stand-in with its own data folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            StandIn.Reset();
        }

        public virtual void Dispose()
        {
            StandIn.Reset();
        }

        /// <summary>A new object with the component, as a scene would hold it.</summary>
        protected static T Make<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
