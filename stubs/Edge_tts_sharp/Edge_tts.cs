// Stand-in for the Edge_tts_sharp package and the online speech service it calls, neither of which
// can be had here. It keeps the calls that lrw makes and speaks through Windows' own speech engine
// (System.Speech); NAudio's Media Foundation encoder writes the MP3 files. Windows only.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using NAudio.MediaFoundation;
using NAudio.Wave;
using Edge_tts_sharp.Contracts;
using Edge_tts_sharp.Model;

namespace Edge_tts_sharp.Model
{
    /// <summary>
    /// A voice of the online service, known by its Name; Locale and Gender pick the installed
    /// voice that speaks in its place.
    /// </summary>
    public class eVoice
    {
        public string Name { get; set; }
        public string Locale { get; set; }
        public VoiceGender Gender { get; set; }
    }
}

namespace Edge_tts_sharp.Contracts
{
    /// <summary>
    /// What to say: Rate is a percentage from -100 to 100, SavePath the MP3 that SaveAudio writes.
    /// </summary>
    public class PlayOption
    {
        public string Text { get; set; }
        public int Rate { get; set; }
        public string SavePath { get; set; }
    }
}

namespace Edge_tts_sharp
{
    public static class Edge_tts
    {
        private static readonly WaveFormat PcmFormat = new WaveFormat(44100, 16, 1);

        public static List<eVoice> GetVoice()
        {
            return new List<eVoice>
            {
                new eVoice { Name = "Microsoft Server Speech Text to Speech Voice (en-US, AriaNeural)", Locale = "en-US", Gender = VoiceGender.Female },
                new eVoice { Name = "Microsoft Server Speech Text to Speech Voice (en-US, ChristopherNeural)", Locale = "en-US", Gender = VoiceGender.Male },
                new eVoice { Name = "Microsoft Server Speech Text to Speech Voice (zh-CN, XiaoxiaoNeural)", Locale = "zh-CN", Gender = VoiceGender.Female }
            };
        }

        /// <summary>
        /// Speaks option.Text in the voice and writes it as an MP3 at option.SavePath, creating its
        /// folder; returns when the file is written.
        /// </summary>
        public static void SaveAudio(PlayOption option, eVoice voice)
        {
            using (var pcm = new MemoryStream())
            {
                using (var synthesizer = CreateSynthesizer(option, voice))
                {
                    synthesizer.SetOutputToAudioStream(pcm, new SpeechAudioFormatInfo(PcmFormat.SampleRate, AudioBitsPerSample.Sixteen, AudioChannel.Mono));
                    synthesizer.Speak(option.Text);
                }
                pcm.Position = 0;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(option.SavePath)));
                MediaFoundationApi.Startup();
                using (var source = new RawSourceWaveStream(pcm, PcmFormat))
                {
                    MediaFoundationEncoder.EncodeToMp3(source, option.SavePath);
                }
            }
        }

        /// <summary>
        /// Speaks option.Text aloud on the default audio device and returns at once.
        /// </summary>
        public static void PlayText(PlayOption option, eVoice voice)
        {
            var synthesizer = CreateSynthesizer(option, voice);
            synthesizer.SetOutputToDefaultAudioDevice();
            synthesizer.SpeakCompleted += (sender, e) => synthesizer.Dispose();
            synthesizer.SpeakAsync(option.Text);
        }

        private static SpeechSynthesizer CreateSynthesizer(PlayOption option, eVoice voice)
        {
            var synthesizer = new SpeechSynthesizer();
            synthesizer.SelectVoiceByHints(voice.Gender, VoiceAge.NotSet, 0, new CultureInfo(voice.Locale));
            // The service's rate is a percentage, the engine's runs from -10 to 10.
            synthesizer.Rate = option.Rate / 10;
            return synthesizer;
        }
    }
}
