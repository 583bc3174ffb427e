/*
 * Plays audio through Android's MediaPlayer on thread-pool tasks. PlayVoice prepares and starts
 * one clip, polls every PLAY_SLEEP_TIME milliseconds until playback stops, and then releases the
 * player. When Play gets more than one path, it awaits each clip in turn so the clips never
 * overlap. PlaySound simply forwards to PlayVoice.
 */
using Android.Content;
using Android.Media;
using Android.Net;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class SoundPlayUtils
    {
        //播放间隔
        public const int PLAY_SLEEP_TIME = 100;
        #region 语音播放
        /**
        * 播放音频文件
        *
        * @param path 音频文件目录
        */
        public static Task PlayVoice(string path)
        {
            return Task.Run(() =>
            {
                var player = new MediaPlayer();
                player.SetAudioStreamType(global::Android.Media.Stream.Music);
                player.SetDataSource(BusinessConsts.CurrentActivity, global::Android.Net.Uri.Parse(path));
                player.Prepare();
                player.Start();
                // Prepare runs synchronously, so this loop holds a pool thread for the length of
                // the clip, and the returned task completes only once playback has ended.
                while (player.IsPlaying)
                {
                    System.Threading.Thread.Sleep(PLAY_SLEEP_TIME);
                }
                player.Release();
                player.Dispose();
                player = null;
            });
        }

        public static async Task Play(List<string> paths)
        {
            // A null or empty list returns at once, without creating any player.
            if (paths == null || paths.Count == 0)
            {
                return;
            }
            if (paths.Count == 1)
            {
                PlayVoice(paths[0]);
            }
            else
            {
                foreach (var path in paths)
                {
                    await PlayVoice(path);
                }
            }
        }


        //最后采用android的MediaPlayer播放语音
        public static Task PlaySound(string path)
        {
            return PlayVoice(path);
        }

        #endregion
    }
}
