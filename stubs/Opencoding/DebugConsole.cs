// Stand-in for Opencoding's touch console (Opencoding.Console.DebugConsole): opened by the game, runs typed command lines while open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Opencoding.CommandHandlerSystem;

namespace Opencoding.Console
{
    /// <summary>
    /// Keeps one lazily made instance and a static open flag, and runs typed lines only while that
    /// flag is set. Opening and closing only set the flag and print a "[console]" line to standard
    /// output, and command results and errors go there too. Opencoding's console instead shows an
    /// on-screen window in the game.
    /// </summary>
    public class DebugConsole
    {
        private static DebugConsole instance;

        public static DebugConsole Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DebugConsole();
                }
                return instance;
            }
        }

        public static bool IsVisible { get; private set; }

        public void ShowConsoleInstantly()
        {
            IsVisible = true;
            System.Console.WriteLine("[console] open");
        }

        /// <summary>
        /// For the host: the player closes the console.
        /// </summary>
        public static void Hide()
        {
            if (IsVisible)
            {
                IsVisible = false;
                System.Console.WriteLine("[console] closed");
            }
        }

        /// <summary>
        /// For the host: a line typed into the console, "command arg1 arg2 ..." (an argument with spaces in
        /// double quotes; extra words go to a last string parameter). Arguments are converted to the
        /// parameter types; the result or error is printed as "[console] ...". Returns false, doing
        /// nothing, while the console is closed.
        /// </summary>
        public static bool RunCommand(string line)
        {
            if (!IsVisible)
            {
                return false;
            }
            List<string> words = Split(line);
            if (words.Count == 0)
            {
                return true;
            }
            MethodInfo method = CommandHandlers.Find(words[0]);
            if (method == null)
            {
                System.Console.WriteLine("[console] unknown command: " + words[0]);
                return true;
            }
            ParameterInfo[] parameters = method.GetParameters();
            var args = new object[parameters.Length];
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    if (i + 1 >= words.Count)
                    {
                        if (!parameters[i].HasDefaultValue)
                        {
                            throw new ArgumentException("missing argument " + parameters[i].Name);
                        }
                        args[i] = parameters[i].DefaultValue;
                    }
                    else if (i == parameters.Length - 1 && type == typeof(string))
                    {
                        args[i] = string.Join(" ", words.GetRange(i + 1, words.Count - i - 1));
                    }
                    else if (type.IsEnum)
                    {
                        args[i] = Enum.Parse(type, words[i + 1], true);
                    }
                    else
                    {
                        args[i] = Convert.ChangeType(words[i + 1], type, CultureInfo.InvariantCulture);
                    }
                }
                object result = method.Invoke(null, args);
                System.Console.WriteLine("[console] " + words[0] + (result != null ? " = " + result : " done"));
            }
            catch (TargetInvocationException e)
            {
                System.Console.WriteLine("[console] error: " + e.InnerException.Message);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[console] error: " + e.Message);
            }
            return true;
        }

        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false;
            bool any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        any = false;
                    }
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
