/*
 * Keeps two kinds of per-server records inside single strings. The consent list holds entries such
 * as "name=yes" or "name=no" joined by ';', read by Get and rewritten by Set. The plain list holds
 * ';'-separated names and is handled by Contains, Add and Remove. Every server name goes through
 * Clean first, so lookups and writes agree on one key, and both writers keep at most MaxEntries
 * items by dropping the oldest from the front.
 */
using System;
using System.Collections.Generic;

namespace Gallanex.Reporting
{
    internal static class ConsentBook
    {
        /// <summary>
        /// Cap for both lists; Set and Add drop from the front, so the oldest entries go first.
        /// </summary>
        public const int MaxEntries = 64;

        /// <summary>
        /// Swaps the format's separator characters ';', '=' and ',' for '_' so a name can never
        /// break an entry; null or blank input becomes "unknown".
        /// </summary>
        public static string Clean(string server)
        {
            string s = (server ?? "").Trim().Replace(';', '_').Replace('=', '_').Replace(',', '_');
            return s.Length == 0 ? "unknown" : s;
        }

        public static ConsentAnswer Get(string stored, string server)
        {
            string name = Clean(server);
            // The first matching entry wins, and an answer other than yes or no gives Unknown.
            // Example: stored "a=yes;b=no" with server " b " cleans to "b" and returns No.
            foreach (string entry in (stored ?? "").Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
            {
                int cut = entry.LastIndexOf('=');
                if (cut <= 0 || entry.Substring(0, cut).Trim() != name) continue;
                string answer = entry.Substring(cut + 1).Trim().ToLowerInvariant();
                return answer == "yes" ? ConsentAnswer.Yes
                     : answer == "no" ? ConsentAnswer.No
                     : ConsentAnswer.Unknown;
            }
            return ConsentAnswer.Unknown;
        }

        public static string Set(string stored, string server, ConsentAnswer answer)
        {
            string name = Clean(server);
            var keep = new List<string>();
            foreach (string entry in (stored ?? "").Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
            {
                int cut = entry.LastIndexOf('=');
                if (cut > 0 && entry.Substring(0, cut).Trim() == name) continue;
                // Entries with no '=' or nothing before it are dropped here, so Set also tidies
                // malformed text.
                if (cut > 0) keep.Add(entry.Trim());
            }

            // Unknown removes the server's entry instead of storing it. A new answer goes last, so
            // the trimming below never drops it.
            if (answer != ConsentAnswer.Unknown)
                keep.Add(name + "=" + (answer == ConsentAnswer.Yes ? "yes" : "no"));

            while (keep.Count > MaxEntries) keep.RemoveAt(0);
            return string.Join(";", keep);
        }

        // --- a plain list of server names ---------------------------------------------

        public static bool Contains(string list, string server)
        {
            string name = Clean(server);
            foreach (string entry in (list ?? "").Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
                if (entry.Trim() == name) return true;
            return false;
        }

        public static string Add(string list, string server)
        {
            if (Contains(list, server)) return list;
            var keep = new List<string>((list ?? "").Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries));
            keep.Add(Clean(server));
            while (keep.Count > MaxEntries) keep.RemoveAt(0);
            return string.Join(";", keep);
        }

        public static string Remove(string list, string server)
        {
            string name = Clean(server);
            var keep = new List<string>();
            foreach (string entry in (list ?? "").Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
                if (entry.Trim() != name) keep.Add(entry.Trim());
            return string.Join(";", keep);
        }

        public static ConsentAnswer Effective(ShareMode mode, ConsentAnswer perServer)
        {
            // A No from either side beats any Yes: mode Always with a per-server No gives No, and
            // only an Ask-style mode with no answer gives Unknown.
            if (mode == ShareMode.Never || perServer == ConsentAnswer.No) return ConsentAnswer.No;
            if (perServer == ConsentAnswer.Yes || mode == ShareMode.Always) return ConsentAnswer.Yes;
            return ConsentAnswer.Unknown;
        }
    }
}
