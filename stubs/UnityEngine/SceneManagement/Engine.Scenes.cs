// Part of StandIn.Engine (not a Unity API): the host registers the game's scenes as code that builds them.
using System;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>
        /// Registers a scene under its name; the build index is the order of registration. Registering a name
        /// again replaces its build code and keeps its index.
        /// </summary>
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
    }
}
