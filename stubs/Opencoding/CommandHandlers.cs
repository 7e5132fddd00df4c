// Stand-in for Opencoding's touch-console command system (Opencoding.CommandHandlerSystem): [CommandHandler] static methods registered by type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        /// <summary>
        /// The command's name; the method's name when not given.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Names the static method (no parameters, returning IEnumerable&lt;string&gt;) that suggests values for a
    /// parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AutocompleteAttribute : Attribute
    {
        public AutocompleteAttribute(Type type, string methodName)
        {
        }
    }

    public static class CommandHandlers
    {
        private static readonly List<KeyValuePair<string, MethodInfo>> commands = new List<KeyValuePair<string, MethodInfo>>();

        /// <summary>
        /// Registers every static method of the type marked [CommandHandler].
        /// </summary>
        public static void RegisterCommandHandlers(Type type)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attribute = method.GetCustomAttribute<CommandHandlerAttribute>();
                if (attribute != null && !commands.Exists(p => p.Value == method))
                {
                    commands.Add(new KeyValuePair<string, MethodInfo>(attribute.Name ?? method.Name, method));
                }
            }
        }

        public static void UnregisterCommandHandlers(Type type)
        {
            commands.RemoveAll(p => p.Value.DeclaringType == type);
        }

        /// <summary>
        /// The command called that: by its name, its name without a trailing colon ("：" or ":"), or its
        /// method's name, ignoring case.
        /// </summary>
        internal static MethodInfo Find(string name)
        {
            foreach (var p in commands)
            {
                string bare = p.Key.TrimEnd('：', ':');
                if (string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(bare, name.TrimEnd('：', ':'), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(p.Value.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p.Value;
                }
            }
            return null;
        }
    }
}
