/*
 * Sends a phrase, with the stored user email and password, to a remote backend and reads the XML
 * reply into a fixed array. Slot 0 holds text to speak, slot 1 a command keyword and slot 2 the
 * value of the "arduino" element.
 */
using SpeechLib;
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using NAudio.Wave;

namespace Gallanex
{
    class serverGallanex
    {
        public static string[] brain(string text)
        {
            string userEmail = Properties.Settings.Default.userEmail;
            string userPassword = Properties.Settings.Default.userPassword;
            string strUrl = "http://assistant-backend.example/gallanex/core.php?e=" + Uri.EscapeDataString(userEmail) + "&p=" + Uri.EscapeDataString(userPassword) + "&q=" + Uri.EscapeDataString(text);
            // Slots 3 and 4 are never filled. A slot stays null when its element is missing and
            // becomes "" when the element has no child.
            string[] answerArray = new string[5];
            XmlDocument gallanex_answer = new XmlDocument();
            try
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // A reply carrying a DTD makes loading throw, and the catch below then returns the
                // array still empty.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                using (XmlReader reader = XmlReader.Create(strUrl, readerSettings))
                {
                    gallanex_answer.Load(reader);
                }
                foreach (XmlNode node in gallanex_answer.DocumentElement)
                {
                    if (node.LocalName == "synthesizer")
                    {
                        // Only the first child node's value is taken, and if a tag repeats, the
                        // last one wins.
                        answerArray[0] = node.FirstChild == null ? "" : node.FirstChild.Value;
                    }
                    if (node.LocalName == "command") 
                    {
                        answerArray[1] = node.FirstChild == null ? "" : node.FirstChild.Value;
                    }
                    if (node.LocalName == "arduino")
                    {
                        answerArray[2] = node.FirstChild == null ? "" : node.FirstChild.Value;
                    }
                }
            }
            catch { }
            return answerArray;
        }
    }
}
