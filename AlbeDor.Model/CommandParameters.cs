/*
 * Parses launch options either from process arguments or from the command line stored in the
 * current user's Run registry key. ToString writes the quoted path plus startsch and tN back in
 * the form Create(string) reads. The private constructor means instances come only from the
 * factory methods, and a missing option keeps its default false, null or 0.
 */
using AlbeDor.Global;
using NLog;
using System;
using System.Text;
using Microsoft.Win32;
using System.Reflection;

namespace AlbeDor.Model
{
    public class CommandParameters
    {
        private CommandParameters()
        {
        }

        public bool IsSfx { get; set; }

        /// <summary>
        /// Необходимо запустить обработчик задач планировщика.
        /// </summary>
        public bool RunScheduler { get; set; }

        /// <summary>
        /// Путь к файлу.
        /// </summary>
        public string LoadFilePath { get; set; }

        /// <summary>
        /// Задержка запуска приложения.
        /// </summary>
        public int AppStartTimeout { get; set; }

        /// <summary>
        /// Режим разработки.
        /// </summary>
        public bool IsDevMode { get; set; }

        /// <summary>
        /// Each argument is matched case-insensitively. "t" followed by an integer sets the delay,
        /// so "t15" gives 15, while "test" fails TryParse and falls through to the path case. Any
        /// unrecognized argument becomes LoadFilePath, so the last one wins.
        /// </summary>
        public static CommandParameters Create(string[] args)
        {
            var parameters = new CommandParameters();

            foreach (string arg in args)
            {
                if (arg.Equals("dev", StringComparison.InvariantCultureIgnoreCase))
                    parameters.IsDevMode = true;
                else if (arg.Equals("sfx", StringComparison.InvariantCultureIgnoreCase))
                    parameters.IsSfx = true;
                else if (arg.Equals("startsch", StringComparison.InvariantCultureIgnoreCase))
                    parameters.RunScheduler = true;
                else if (arg.StartsWith("t", StringComparison.InvariantCultureIgnoreCase) &&
                    int.TryParse(arg.AsSpan(1), out int timeout))
                    parameters.AppStartTimeout = timeout;
                else
                    parameters.LoadFilePath = arg;
            }

            return parameters;
        }

        public static CommandParameters CreateFromReg()
        {
            var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string assemblyPath = Assembly.GetEntryAssembly()?.Location;

            // With no Run entry under the application name, or no known entry assembly path,
            // defaults are returned.
            if (key?.GetValue(AlbeDor.Global.Helper.ApplicationName) == null || string.IsNullOrEmpty(assemblyPath))
                return new CommandParameters();

            // Rebuilds the path with an .exe extension, since Location of the entry assembly can
            // point at a .dll next to the launcher.
            assemblyPath = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(assemblyPath),
                $"{System.IO.Path.GetFileNameWithoutExtension(assemblyPath)}.exe");

            string value = key.GetValue(AlbeDor.Global.Helper.ApplicationName).ToString();

            // Skips the executable part of the stored value by its length, so the value must start
            // with exactly this path. A leading quote means the path is wrapped in two quote
            // characters, hence the 2 extra.
            int indexOfCommandStart = assemblyPath.Length;
            if (value.StartsWith("\""))
                indexOfCommandStart += 2;

            return Create(value.Substring(indexOfCommandStart).Trim());
        }

        public static CommandParameters Create(string commandParameter)
        {
            var parameters = new CommandParameters();

            if (string.IsNullOrEmpty(commandParameter))
                return parameters;

            try
            {
                // Takes the text between the first two quotes. For "\"C:\p.prj\" startsch t5" that
                // is C:\p.prj (8 characters); skipping 8 + 2 quote characters leaves " startsch
                // t5", which splits into "", "startsch" and "t5", and the empty piece is ignored.
                // Without a quote, index 1 is out of range and the exception is logged and
                // rethrown.
                parameters.LoadFilePath = commandParameter.Split("\"")[1];

                foreach (var arg in commandParameter.Substring(parameters.LoadFilePath.Length + 2).Split(" "))
                {
                    if (arg.Equals("dev", StringComparison.InvariantCultureIgnoreCase))
                        parameters.IsDevMode = true;
                    else if (arg.Equals("sfx", StringComparison.InvariantCultureIgnoreCase))
                        parameters.IsSfx = true;
                    else if (arg.Equals("startsch", StringComparison.InvariantCultureIgnoreCase))
                        parameters.RunScheduler = true;
                    else if (arg.StartsWith("t", StringComparison.InvariantCultureIgnoreCase) &&
                        int.TryParse(arg.AsSpan(1), out int timeout))
                        parameters.AppStartTimeout = timeout;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error($"AutoRun command line - {commandParameter}. Exception - {ex}");
                throw;
            }

            return parameters;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // dev and sfx are not written, so they are lost in a round trip through
            // Create(string).
            sb.Append($"\"{LoadFilePath}\"");

            if (RunScheduler)
                sb.Append($" startsch");

            if (AppStartTimeout > 0)
                sb.Append($" t{AppStartTimeout}");

            return sb.ToString();
        }

        /// <summary>
        /// Параметры по умолчанию.
        /// </summary>
        /// <returns></returns>
        public static CommandParameters Default()
        {
            return new CommandParameters();
        }
    }
}
