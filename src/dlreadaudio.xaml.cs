/*
 * Downloads synthesized speech for every word of a chosen unit into ./voice so the reader can play
 * it from disk. dl is the entry point: it resolves the grade key and reads the word list to show
 * its size. It then runs dltask, which synthesizes each word's three clips, and jiancha, which
 * requests again any clip still missing on disk. Both passes rely on lclasstext being set before
 * them, and jiancha never recomputes it. Each blocking Edge_tts call is pushed to the thread pool
 * by SaveAudioAsync, while logging and control reads stay on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NAudio;
using Edge_tts_sharp;
using Edge_tts_sharp.Model;
using Edge_tts_sharp.Contracts;
namespace lrw
{
    /// <summary>
    /// Interaction logic for dlreadaudio.xaml
    /// </summary>
    public partial class dlreadaudio : Window
    {
        /// <summary>
        /// Grade key set by lclass2num; dltask and jiancha build file names from it.
        /// </summary>
        private string lclasstext;
        public dlreadaudio()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Same mapping as in the main window; an unmatched or empty selection falls back to "8up".
        /// Both copies must agree, or the reader looks for files under another name.
        /// </summary>
        private void lclass2num(string lclass_text)
        {
            switch (lclass_text)
            {
                case "八年级上册":
                    lclasstext = "8up";
                    break;
                case "八年级下册":
                    lclasstext = "8down";
                    break;
                case "九年级上册":
                    lclasstext = "9up";
                    break;
                default:
                    lclasstext = "8up";
                    break;
            }
        }
        /// <summary>
        /// Wraps the synchronous Edge_tts.SaveAudio in Task.Run so the window keeps responding
        /// during synthesis; an exception thrown there surfaces at the caller's await.
        /// </summary>
        private async Task SaveAudioAsync(PlayOption option, eVoice voice)
        {
            await Task.Run(() =>
            {
                Edge_tts.SaveAudio(option, voice);
            });
        }
        /// <summary>
        /// Synthesizes three mp3 files per word (girl, boy, Chinese) named
        /// "&lt;grade&gt;_&lt;unit&gt;_&lt;id&gt;_&lt;voice&gt;.mp3" under ./voice, where the reader
        /// finds them by the same id.
        /// </summary>
        private async Task dltask()
        {
            // Recomputed here so this pass uses the combo box as it is when the pass starts.
            lclass2num(lclass.Text);
            // lunit.Text is used verbatim, so it must match the unit name the main window passes
            // to Read, such as "unit01", for the reader to find these files.
            string filePath = "./res/" + lclasstext + "_" + lunit.Text + ".json";
            var dictionaryItems = Read.ReadJsonFile(filePath);
            foreach (var item in dictionaryItems)
            {
                // The awaits in this method resume on the UI thread, so this call runs in place
                // and log lines appear in order.
                Dispatcher.Invoke(new Action(() =>
                {
                    logs.Text = logs.Text + "\n 即将缓存" + item.content + " 第" + item.id + "个";
                }));
                // Paths follow "./voice/<grade>_<unit>_<id>_<voice>.mp3"; for grade 8up, unit
                // unit01 and id 3 the girl clip is ./voice/8up_unit01_3_girl.mp3. The Chinese clip
                // speaks zh_translate instead of content.
                PlayOption option_girl = new PlayOption() { Rate = -10, Text = item.content, SavePath = "./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_girl.mp3"};
                PlayOption option_boy = new PlayOption() { Rate = -10, Text = item.content, SavePath = "./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_boy.mp3" };
                PlayOption option_chinese = new PlayOption() { Rate = -10, Text = item.zh_translate, SavePath = "./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_chinese.mp3" };
                // Voices are looked up by exact name for every word; FirstOrDefault yields null
                // when no listed voice has that name.
                eVoice voice_girl = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (en-US, AriaNeural)");
                eVoice voice_boy = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (en-US, ChristopherNeural)");
                eVoice voice_chinese = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (zh-CN, XiaoxiaoNeural)");

                // One try covers all three saves, so a failure on the girl clip skips the boy and
                // Chinese clips for that word; jiancha later fills in whichever files are absent.
                try
                {
                    await SaveAudioAsync(option_girl, voice_girl);
                    await SaveAudioAsync(option_boy, voice_boy);
                    await SaveAudioAsync(option_chinese, voice_chinese);
                }
                catch (Exception ex)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        logs.Text = logs.Text + "\n 发生错误: " + ex.Message;
                    }));
                }
                
            }
        }
        /// <summary>
        /// Second pass: re-synthesizes any of the three files that does not exist on disk, so a
        /// word that failed in the first pass gets another attempt. An error is logged and the pass
        /// goes on with the next word.
        /// </summary>
        private async Task jiancha()
        {
            // Uses lclasstext as dl and dltask left it rather than reading the combo box again.
            string filePath = "./res/" + lclasstext + "_" + lunit.Text + ".json";
            var dictionaryItems = Read.ReadJsonFile(filePath);
            foreach (var item in dictionaryItems)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    logs.Text = logs.Text + "\n 正在检查 " + item.content + " 第" + item.id + " 个";
                }));
                try
                {
                    // The body checks the same item on each round; a clip is synthesized only
                    // while File.Exists reports it missing, so once a file is written, later
                    // rounds skip it.
                    for (int i = 0; i < dictionaryItems.Count; i++)
                    {
                        if (!File.Exists("./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_girl.mp3"))
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                logs.Text = logs.Text + "\n 问题 girl" + item.content + " 未成功下载 正在重新下载";
                            }));
                            PlayOption option_girl = new PlayOption() { Rate = -10, Text = item.content, SavePath = "./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_girl.mp3" };
                            eVoice voice_girl = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (en-US, AriaNeural)");
                            await SaveAudioAsync(option_girl, voice_girl);
                        }
                        if (!File.Exists("./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_boy.mp3"))
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                logs.Text = logs.Text + "\n 问题 boy" + item.content + " 未成功下载 正在重新下载";
                            }));
                            PlayOption option_boy = new PlayOption() { Rate = -10, Text = item.content, SavePath = "./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_boy.mp3" };
                            eVoice voice_boy = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (en-US, ChristopherNeural)");
                            await SaveAudioAsync(option_boy, voice_boy);
                        }
                        if (!File.Exists("./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_chinese.mp3"))
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                logs.Text = logs.Text + "\n 问题 chinese" + item.content + " 未成功下载 正在重新下载";
                            }));
                            PlayOption option_chinese = new PlayOption() { Rate = -10, Text = item.zh_translate, SavePath = "./voice/" + lclasstext + "_" + lunit.Text + "_" + item.id + "_chinese.mp3" };
                            eVoice voice_chinese = Edge_tts.GetVoice().FirstOrDefault(i => i.Name == "Microsoft Server Speech Text to Speech Voice (zh-CN, XiaoxiaoNeural)");
                            await SaveAudioAsync(option_chinese, voice_chinese);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        logs.Text = logs.Text + "\n 发生错误: " + ex.Message;
                    }));
                }
            }
        }

        /// <summary>
        /// Entry point for the cache button; the passes run one after the other, and the check must
        /// follow the download so it sees which files the first pass left out.
        /// </summary>
        private async void dl(object sender, RoutedEventArgs e)
        {
            // The bar stays indeterminate until both passes end; it shows no per-word value.
            progress.IsIndeterminate = true;
            lclass2num(lclass.Text);
            string filePath = "./res/" + lclasstext + "_" + lunit.Text + ".json";
            // The list is read here only for the count shown to the user; dltask and jiancha each
            // read the same file again.
            var dictionaryItems = Read.ReadJsonFile(filePath);
            tip_text.Text = "开始缓存...共计 " + dictionaryItems.Count + " 个...";
            logs.Text = logs.Text + "\n 正在缓存...共计" + dictionaryItems.Count + " 个...";
            await dltask();
            await jiancha();
            // dl runs on the UI thread, so this Invoke runs immediately; it marks completion even
            // when some words logged errors.
            Dispatcher.Invoke(new Action(() =>
                {
                    tip_text.Text = "共计" + dictionaryItems.Count + " 个。全部完成";
                    progress.IsIndeterminate = false;
                    progress.Value = 100;
                }));
        }
    }
}
