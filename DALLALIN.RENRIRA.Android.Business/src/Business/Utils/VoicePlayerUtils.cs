/*
 * Plays the bundled newOrder.wav file when asked for the NewWaimaiOrder sound; any other sound
 * value does nothing. Play is started, and the method returns without waiting for playback to end.
 */
using Plugin.Maui.Audio;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using Microsoft.Maui.Storage;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    public class VoicePlayerUtils
    {
        public static async Task PlayWaimaiSound(WaimaiSoundEnum soundTye)
        {
            if (soundTye == WaimaiSoundEnum.NewWaimaiOrder)
            {
                var player = AudioManager.Current;
                var stream = await FileSystem.OpenAppPackageFileAsync("newOrder.wav");
                var audioPlayer = player.CreatePlayer(stream);
                audioPlayer.Play();
            }
        }
    }
}
