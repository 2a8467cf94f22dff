/*
 * Speaks text through the engine named by the speaker setting. "system-offline" uses the local
 * speech engine, and the two online options fetch an MP3 of the text from a web service and play
 * it with playMp3FromUrl. Any other speaker value speaks nothing.
 */
using System;
using System.Threading;
using SpeechLib;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;
using NAudio.Wave;

namespace Gallanex
{
    public class textToSpeech
    {
        public static string tts(string speaker, string text)
        {
            try
            {
                if (speaker == "system-offline")
                {
                    SpVoice voice = new SpVoice();
                    // Speaking runs on a new thread, so tts returns immediately without waiting
                    // for playback to finish.
                    Thread th = new Thread(delegate () { voice.Speak(text, SpeechVoiceSpeakFlags.SVSFDefault); });
                    th.Start();
                }
                if (speaker == "yandex-online")
                {
                    string url = "http://tts.voicetech.yandex.net/tts?format=mp3&quality=hi&platform=web&application=translate&lang=ru_RU&speaker=jane&text=" + Uri.EscapeDataString(text);
                    Thread th = new Thread(delegate () { playMp3FromUrl.PlayMp3FromUrl(url); });
                    th.Start();
                }
                if (speaker == "voicerss-online")
                {
                    string url = "http://api.voicerss.org/?key=YOUR_VOICERSS_API_KEY&hl=ru-ru&f=44khz_16bit_stereo&src=" + Uri.EscapeDataString(text);
                    Thread th = new Thread(delegate () { playMp3FromUrl.PlayMp3FromUrl(url); });
                    th.Start();
                }
            }
            catch { }
            // The input text is returned unchanged, whether or not anything was spoken.
            return text;
        }       
    }
}
