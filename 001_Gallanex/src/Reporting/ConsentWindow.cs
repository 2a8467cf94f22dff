/*
 * Holds and draws the one-question sharing prompt. Show stores the server and the answer callback,
 * and OnGUI draws the text and the three buttons. Tick runs every frame to close the prompt when
 * its conditions lapse and to keep the cursor and input claim in step with _open; Show itself
 * claims nothing. Only a button calls the callback. Clear closes the prompt without calling it, so
 * the caller's question stays undecided.
 */
using System;
using GallanexLink;
using Gallanex.Link;
using SharedUI;
using Gallanex.UI;
using UnityEngine;

namespace Gallanex.Reporting
{
    /// <summary>
    /// The sharing prompt: centred, drawn with the mod's kit, and it cursors while open so the buttons
    /// are reachable. It asks the question without blocking the game, and going away unanswered asks
    /// again on the next join.
    /// </summary>
    internal static class ConsentWindow
    {
        private const string FocusId = "Gallanex.ConsentWindow";

        private static bool _open;
        private static string _server = "";
        private static Action<ConsentAnswer, bool> _answer;

        public static bool IsOpen
        {
            get { return _open; }
        }

        /// <summary>
        /// A second Show while the prompt is open replaces the server and the callback, so only the
        /// latest callback can be answered.
        /// </summary>
        public static void Show(string server, Action<ConsentAnswer, bool> answer)
        {
            _open = true;
            _server = server;
            _answer = answer;
        }

        /// <summary>
        /// Drops the callback without calling it, and releases the focus claim at once rather than
        /// waiting for Tick.
        /// </summary>
        public static void Clear()
        {
            _open = false;
            _answer = null;
            PanelKit.Claim(FocusId, false);
        }

        public static void Tick()
        {
            if (_open)
            {
                // The server no longer offering reporting, the player missing or dead, or a game panel
                // opening, closes it: the question is about this connection, so it is asked again next time.
                if (!PanelKit.Available || !LinkClient.Has(Feature.ReportedStats) ||
                    Player.m_localPlayer == null || Player.m_localPlayer.IsDead() || PanelKit.VanillaUiOpen())
                    Clear();
            }
            // Runs whether or not the window is open, so a window closed by a button releases the
            // cursor on the next tick.
            PanelKit.Claim(FocusId, _open);
        }

        public static void OnGUI()
        {
            if (!_open) return;
            PanelKit.Begin();
            Rect r = PanelKit.Centred(560f, 440f);
            GiltFrameTheme.DrawWindow(r, "Share with Discord?");
            GUILayout.BeginArea(GiltFrameTheme.Body(r));
            GUILayout.BeginVertical();
            GUILayout.Label("This server can show a few of your numbers to its players through a Discord bot: " +
                            "how many things you have crafted and built, creatures and bosses you have killed, " +
                            "trees you felled, boss last hits and your best skill.", PanelKit.Wrap);
            GUILayout.Space(GiltFrameTheme.S(6f));
            GUILayout.Label("It never sees where you are or what you carry, and nothing is sent unless you say " +
                            "yes here. You can change your mind at any time in the BepInEx config (section " +
                            "Sharing); the server then forgets your numbers the next time you join.",
                PanelKit.Wrap);
            GUILayout.FlexibleSpace();
            var answer = _answer;
            if (GUILayout.Button(new GUIContent("Share on this server", "Send these numbers to this server's " +
                                                                        "bot, about once a minute."),
                    GiltFrameTheme.Button))
                Answer(answer, ConsentAnswer.Yes, false);
            if (GUILayout.Button(new GUIContent("Not on this server", "Send nothing to this server. You will not " +
                                                                      "be asked here again."),
                    GiltFrameTheme.Button))
                Answer(answer, ConsentAnswer.No, false);
            // The never flag is passed with No; ReportedStatsClient turns it into a global Never
            // instead of a per-server answer.
            if (GUILayout.Button(new GUIContent("Never share", "Send nothing to any server and never ask again."),
                    GiltFrameTheme.Button))
                Answer(answer, ConsentAnswer.No, true);
            GUILayout.EndVertical();
            GUILayout.EndArea();
            // Closing without an answer leaves the question open, so the exit has to say what it does.
            GUI.Label(GiltFrameTheme.FooterLine(r), "Closing this (Esc) asks again next time.",
                GiltFrameTheme.Footer);
            PanelKit.DrawTooltip(r);
        }

        private static void Answer(Action<ConsentAnswer, bool> answer, ConsentAnswer value, bool never)
        {
            // The window is closed before the callback runs, so it stays shut even if the callback
            // throws. The exception is reported rather than rethrown, so OnGUI can carry on.
            _open = false;
            try
            {
                if (answer != null) answer(value, never);
            }
            catch (Exception ex)
            {
                GallanexPlugin.Instance.Report("sharing answer", ex);
            }
        }
    }
}
