using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Tests
{
    /// <summary>Lookups and log capture shared by the scene tests.</summary>
    static class TestKit
    {
        public static T Find<T>(string name = null) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>(true).First(c => name == null || c.name == name);

        /// <summary>What the engine logged while the action ran.</summary>
        public static string Log(Action run)
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { run(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }
    }
}
