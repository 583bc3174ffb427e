/*
 * Speaks text by queueing it and letting one background loop turn it into audio. The first Play
 * call starts the loop through a double-checked lock, and later calls only add to the shared
 * queue. The loop takes one entry at a time, removes the filtered characters and splits it on
 * commas. It makes sure each part has a cached mp3 under AutoPlayVoice, fetching speech from
 * CommonApi.CreateTTS when the file is missing. It then plays the cached files in order, logs any
 * error and keeps running.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    public class PlayVoiceUtils
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared between Play on any caller thread and the single worker; concurrent enqueue and
        /// dequeue need no extra lock.
        /// </summary>
        private static ConcurrentQueue<string> ttsTxt = new ConcurrentQueue<string>();

        private static readonly object locker = new object();
        /// <summary>
        /// 播放声音状态
        /// </summary>
        private static bool _isStarted = false;
        /// <summary>
        /// Each entry is stripped from the text before it becomes part of a file name under
        /// AutoPlayVoice.
        /// </summary>
        static string[] filterStrings = new string[] { @"\", "/", ":", " * ", " ? ", "\"", "<", ">", "|" };

        public static void Play(string txt, bool playVice = false)
        {
            ttsTxt.Enqueue(txt);
            // The outer check skips the lock once the worker runs; the inner check stops two
            // simultaneous first calls from starting two workers.
            if (!_isStarted)
            {
                lock (locker)
                {
                    if (!_isStarted)
                    {
                        // No shown code sets this back to false, and the loop below has no exit,
                        // so one worker serves every later call.
                        _isStarted = true;
                        _ = Task.Factory.StartNew(StartPlay);
                    }
                }
            }
        }
        private static async Task StartPlay()
        {
            while (true)
            {
                try
                {
                    if (ttsTxt.TryDequeue(out var txt))
                    {
                        foreach (string filterString in filterStrings)
                        {
                            // For example "A/B:C" becomes "ABC", so the part can be used directly
                            // as a file name.
                            txt = txt.Replace(filterString, "");
                        }
                        if (string.IsNullOrWhiteSpace(txt))
                        {
                            Thread.Sleep(100);
                            continue;
                        }
                        // "Table 5,ready" yields two parts, each cached as its own mp3, so a
                        // repeated phrase reuses its existing file.
                        var playTxtArray = txt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var playTxt in playTxtArray)
                        {
                            var playFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoPlayVoice", playTxt + ".mp3");
                            if (!File.Exists(playFile))
                            {
                                // The response is parsed as a JSON byte array, which Newtonsoft
                                // reads from a base64 string.
                                var filestr = await new CommonApi().CreateTTS(playTxt);
                                if (string.IsNullOrWhiteSpace(filestr))
                                {
                                    Thread.Sleep(100);
                                    // Skips only this part; with no file written, the second pass
                                    // leaves it out of the playlist.
                                    continue;
                                }
                                var fileBytes = Newtonsoft.Json.JsonConvert.DeserializeObject<byte[]>(filestr);
                                if (!Directory.Exists(Path.GetDirectoryName(playFile)))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(playFile));
                                }
                                await File.WriteAllBytesAsync(playFile, fileBytes);
                            }
                        }
                        // Only files that exist after the fetch pass are queued, so the parts that
                        // succeeded still play in their original order.
                        var playlist = new List<string>();
                        foreach (var playTxt in playTxtArray)
                        {
                            var playFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoPlayVoice", playTxt + ".mp3");
                            if (File.Exists(playFile))
                            {
                                playlist.Add(playFile);
                            }
                        }
                        await SoundPlayUtils.Play(playlist);

                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "获取tts合成错误");
                }

                // Paces the loop so that an empty queue is polled every 100 ms rather than in a
                // tight spin.
                Thread.Sleep(100);
            }
        }
    }
}
