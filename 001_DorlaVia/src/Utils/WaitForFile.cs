using System.IO;
using UnityEngine;

namespace DorlaVia.Utils
{
    /// <summary>
    /// Waits (in a coroutine) until the file exists, or until the timeout runs out.
    /// </summary>
    public class WaitForFile : CustomYieldInstruction
    {
        private readonly string _path;
        private readonly float _deadline;

        public WaitForFile(string path, float timeoutSeconds)
        {
            _path = path;
            _deadline = Time.realtimeSinceStartup + timeoutSeconds;
        }

        public override bool keepWaiting
        {
            get { return !File.Exists(_path) && Time.realtimeSinceStartup < _deadline; }
        }
    }
}
