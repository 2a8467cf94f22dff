/*
 * Maps a command keyword to an action. Known keywords become a program or web address, which is
 * launched on a separate thread. "time" reads the current time aloud through textToSpeech.tts
 * using the configured speaker. The mapped text is returned to the caller, or the original text if
 * nothing matched.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using SpeechLib;

namespace Gallanex
{
    class commandProgram
    {
        /// <summary>
        /// Returns the launch target for a recognised keyword, for example "open_calc" becomes
        /// "calc.exe"; unknown text comes back unchanged.
        /// </summary>
        public static string command(string commandText)
        {
            Thread newThread;
            ThreadStart startCommandWithArguments = null;
            ThreadStart startCommand = null;
            try
            {
                string commandArguments = null;
                string requestedCommand = commandText;
                // Each check tests the already-rewritten value, but no target equals another
                // keyword, so at most one mapping applies.
                if (commandText == "open_browser") commandText = "http://google.com";
                if (commandText == "open_notepad") commandText = "notepad.exe";
                if (commandText == "open_explorer") commandText = "explorer.exe";
                if (commandText == "open_word") commandText = "wordpad.exe";
                if (commandText == "open_calc") commandText = "calc.exe";
                if (commandText == "open_skype") commandText = "skype.exe";
                if (commandText == "open_cmd") commandText = "cmd.exe";
                if (commandText == "open_winamp") commandText = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "/Winamp/winamp.exe";
                if (commandText == "open_aimp")
                {
                    commandText = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "/AIMP/AIMP.exe";
                    commandArguments = "/play";
                }
                // "time" is not rewritten, so it is spoken here and then fails the launch check
                // below.
                if (commandText == "time") textToSpeech.tts(Properties.Settings.Default.speaker, DateTime.Now.ToShortTimeString());
                // A launch requires that a mapping changed the text, so passing "calc.exe"
                // directly starts nothing. The target must also contain ".exe" or start with
                // "http".
                if (commandText != null && !string.Equals(commandText, requestedCommand) && (commandText.Contains(".exe") || commandText.StartsWith("http")))
                {
                    if (commandArguments != null)
                    {
                        // Process.Start runs on its own thread so the caller returns at once, and
                        // start failures are swallowed inside that thread.
                        if (startCommandWithArguments == null) startCommandWithArguments = delegate () { try { Process.Start(commandText, commandArguments); } catch { } };
                        newThread = new Thread(startCommandWithArguments);
                        newThread.Start();
                    }
                    else
                    {
                        if (startCommand == null) startCommand = delegate () { try { Process.Start(commandText); } catch { } };
                        newThread = new Thread(startCommand);
                        newThread.Start();
                    }

                }
            }
            catch { }
            return commandText;
        }        
    }
}
