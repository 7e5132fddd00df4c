// Stand-in for Unity's Application: version of the built game, OpenURL printed.
using System;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public static class Application
    {
        private static string versionText;

        /// <summary>
        /// The informational version of the "Game" assembly (else the entry assembly), without "+build" metadata.
        /// </summary>
        public static string version
        {
            get
            {
                if (versionText == null)
                {
                    Assembly game = null;
                    AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(typeof(Application).Assembly) ?? AssemblyLoadContext.Default;
                    foreach (Assembly a in context.Assemblies)
                    {
                        if (a.GetName().Name == "Game")
                        {
                            game = a;
                        }
                    }
                    game = game ?? Assembly.GetEntryAssembly();
                    string v = game?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? game?.GetName().Version?.ToString() ?? "1.0";
                    int plus = v.IndexOf('+');
                    versionText = plus >= 0 ? v.Substring(0, plus) : v;
                }
                return versionText;
            }
        }

        /// <summary>
        /// Always true here, whereas Unity reports false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Only stored: the frame loop in Engine steps by Engine.FrameTime, whereas Unity paces its
        /// frames by this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Console.WriteLine("[url] " + url);
        }
    }
}
