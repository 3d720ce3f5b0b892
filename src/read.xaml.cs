/*
 * Shows a unit's word list and reads words aloud, singly or in sequence. The constructor loads
 * ./res/<grade>_<unit>.json through ReadJsonFile and fills word_list in file order, so a list
 * index is also an index into adictionaryItems. Playback uses clips cached under ./voice by the
 * cache window, named by grade, unit and word id. A single word falls back to live synthesis when
 * its girl clip is missing. Auto reading is a loop governed by the shared autoreadingv flag, which
 * the toggle button and window closing clear to stop it.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Edge_tts_sharp.Contracts;
using Edge_tts_sharp.Model;
using Edge_tts_sharp;

namespace lrw
{
    /// <summary>
    /// Read.xaml 的交互逻辑
    /// </summary>
    public partial class Read : Window
    {
        /// <summary>
        /// Words in file order; word_list_changed and the playback methods rely on it staying
        /// aligned with the word_list items.
        /// </summary>
        public List<DictionaryItem> adictionaryItems;
        public string lclasstext;
        public string lunit;
        /// <summary>
        /// True while auto_readingAsync runs; clearing it stops the loop at its next check, after
        /// the clip now playing ends.
        /// </summary>
        public bool autoreadingv = false;
        public Read(string aclass, string unit)
        {
            InitializeComponent();
            
            string filePath = "./res/" + aclass + "_" + unit + ".json";
            lclasstext = aclass;
            lunit = unit;
            adictionaryItems = ReadJsonFile(filePath);
            foreach (var item in adictionaryItems)
            {
                word_list.Items.Add(item.content);
            }
            // Selecting the first row fires word_list_changed, which fills the word, phonetic and
            // translation fields.
            word_list.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns an empty list when reading or parsing throws, after showing a message box and
        /// logging. If the file holds a JSON null, Deserialize gives null, which is logged and
        /// returned as is. It is static so the cache window can reuse it.
        /// </summary>
        public static List<DictionaryItem> ReadJsonFile(string filePath)
        {
            List<DictionaryItem> dictionaryItems = new List<DictionaryItem>();

            try
            {
                // 读取JSON文件
                string jsonString = File.ReadAllText(filePath);

                // 反序列化JSON到DictionaryItem列表
                dictionaryItems = JsonSerializer.Deserialize<List<DictionaryItem>>(jsonString);

                if (dictionaryItems == null)
                {
                    Logger.WriteLog("JSON文件解析失败！");
                }
                
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show("文件未找到: " + ex.Message);
                Logger.WriteLog("文件未找到: " + ex.Message);
            }
            catch (JsonException ex)
            {
                MessageBox.Show("JSON解析错误: " + ex.Message);
                Logger.WriteLog("JSON解析错误: " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("读取文件时发生错误：" + ex.Message);
                Logger.WriteLog("读取文件时发生错误：" + ex.Message);
            }

            return dictionaryItems;
        }
        /// <summary>
        /// Appends one timestamped UTF-8 line per call to error.log in the application base
        /// directory; a failure to write propagates to the caller.
        /// </summary>
        public static class Logger
        {
            private static readonly string LogFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");

            public static void WriteLog(string message)
            {
                string logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {message}";
                File.AppendAllText(LogFilePath, logMessage + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Shape of one JSON entry; property names must match the file's keys, since JsonSerializer
        /// matches them case-sensitively by default. id also forms part of the cache file names.
        /// </summary>
        public class DictionaryItem
        {
            public string id { get; set; }
            public string tclass { get; set; }
            public string content { get; set; }
            public string soundmark { get; set; }
            public string zh_translate { get; set; }
        }

        private void word_list_changed(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null while nothing is selected, and then the details are left
            // unchanged.
            if (word_list.SelectedItem != null)
            {
                word_main.Text = adictionaryItems[word_list.SelectedIndex].content;
                word_soundmark.Text = adictionaryItems[word_list.SelectedIndex].soundmark;
                word_translate.Text = adictionaryItems[word_list.SelectedIndex].zh_translate;
            }
        }

        /// <summary>
        /// Toggles between borderless maximized and bordered normal. Because the first test uses
        /// ||, a window that is in normal state or has a border always goes full screen first.
        /// </summary>
        private void full_screen(object sender, RoutedEventArgs e)
        {
            if (main_window.WindowState == WindowState.Normal || main_window.WindowStyle == WindowStyle.SingleBorderWindow)
            {
                main_window.WindowStyle = WindowStyle.None;
                main_window.WindowState = WindowState.Maximized;
            }
            else if (main_window.WindowStyle == WindowStyle.None || main_window.WindowState == WindowState.Maximized)
            {
                main_window.WindowStyle = WindowStyle.SingleBorderWindow;
                main_window.WindowState = WindowState.Normal;
            }
        }
        /// <summary>
        /// A missing file is only logged and the method returns normally, so auto reading moves on
        /// to the next clip instead of stopping.
        /// </summary>
        private async Task PlayAudioAsync(string audioFilePath)
        {
            if (!File.Exists(audioFilePath))
            {
                Logger.WriteLog("音频文件不存在！文件名 " + audioFilePath); // 确保错误信息被写入日志
                return;
            }

            // Reader and output device are disposed only after WaitWhilePlaying sees playback end;
            // leaving the using blocks earlier would cut the sound off.
            using (var audioFileReader = new AudioFileReader(audioFilePath))
            using (var waveOut = new WaveOutEvent())
            {
                waveOut.Init(audioFileReader);
                waveOut.Play();
                await WaitWhilePlaying(waveOut); // 等待音频播放完毕
            }

        }

        /// <summary>
        /// Polls every 100 ms instead of blocking, so the UI thread stays free while a clip plays;
        /// it returns at once if playback has already stopped.
        /// </summary>
        private async Task WaitWhilePlaying(WaveOutEvent waveOut)
        {
            while (waveOut.PlaybackState == PlaybackState.Playing)
            {
                await Task.Delay(100); // 每100毫秒检查一次
            }
        }

        private async Task auto_readingAsync()
        {
            autoreadingv = true;
            int wordnum = adictionaryItems.Count;
            for (int i = 0; i < wordnum; i++)
            {
                if (!autoreadingv) break;

                // Selecting ten rows ahead and scrolling to that row moves the view down so rows
                // after the current word stay visible; the real index is then selected.
                word_list.SelectedIndex = i + 10;
                word_list.ScrollIntoView(word_list.SelectedItem);
                word_list.SelectedIndex = i;
                word_list.Focus();

                // Per word the order is boy, girl, then Chinese; the flag is checked after each
                // clip, so a stop request takes effect within one clip. An exception is logged and
                // the loop goes on with the next word.
                try
                {
                    // Files are found by the word's id, the name the cache window saves them under.
                    await PlayAudioAsync("./voice/" + lclasstext + "_" + lunit + "_" + adictionaryItems[i].id + "_boy.mp3");
                    if (!autoreadingv) break;

                    await PlayAudioAsync("./voice/" + lclasstext + "_" + lunit + "_" + adictionaryItems[i].id + "_girl.mp3");
                    if (!autoreadingv) break;
                    await PlayAudioAsync("./voice/" + lclasstext + "_" + lunit + "_" + adictionaryItems[i].id + "_chinese.mp3");
                    if (!autoreadingv) break;
                }   
                catch
                {
                    Logger.WriteLog("自动播放错误");
                }
            }

            // Reset whether the loop ran to the end or broke out on a cleared flag.
            autoreadingv = false;
        }

        /// <summary>
        /// Plays the cached girl clip if there is one, otherwise synthesizes the word live. The
        /// cache path is built from the word's id, as the cache window names it.
        /// </summary>
        private async Task readingAsync()
        {
            int select = word_list.SelectedIndex;
            string word = adictionaryItems[select].content;
            string id = adictionaryItems[select].id;
            // The cache path is built from the word's id, the same name the cache window saves
            // under.
            if (File.Exists("./voice/" + lclasstext + "_" + lunit + "_" + id + "_girl.mp3"))
            {
                await PlayAudioAsync("./voice/" + lclasstext + "_" + lunit + "_" + id + "_girl.mp3");
                return;
            }
            // Live path: PlayText is called synchronously with the en-US voice looked up by name.
            PlayOption option = new PlayOption() { Rate = -10, Text = word };
            eVoice voice = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (en-US, AriaNeural)");
            Edge_tts.PlayText(option, voice);
        }

        /// <summary>
        /// Handler for the read button; errors from readingAsync are shown and logged here, since
        /// nothing else observes them.
        /// </summary>
        private async void reading(object sender, RoutedEventArgs e)
        {
            try
            {
                await readingAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show("朗读失败：" + ex.Message);
                Logger.WriteLog("朗读失败：" + ex.Message);
            }
        }

        /// <summary>
        /// auto_readingAsync is started without await, so this handler returns while reading goes
        /// on; a second click takes the else branch and clears the flag.
        /// </summary>
        private void auto_reading(object sender, RoutedEventArgs e)
        {
            if (!autoreadingv)
            {
                auto_readingAsync();
                autoreading_text.Visibility = Visibility.Visible;
            }
            else if (autoreadingv)
            {
                autoreadingv = false;
                autoreading_text.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears the flag so a running auto-reading loop stops after its current clip instead of
        /// playing on.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            autoreadingv = false;
        }
    }
}
