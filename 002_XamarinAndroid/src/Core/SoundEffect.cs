/*
 * Wraps an Android SoundPool that plays short clips, up to three streams at once. On Lollipop and
 * later the pool is built with music/game audio attributes, and on older versions with the legacy
 * constructor; either way one clip is loaded at construction.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;




namespace XamarinAndroid.Core
{
    public class SoundEffect
    {
        public int ResSoundId { get; set; }

        public SoundPool soundPool;

        private Context _context { get; }

        public SoundEffect(Context context, int resSoundId)
        {
            _context = context;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var audioAttrib = new AudioAttributes.Builder().SetContentType(AudioContentType.Music).SetUsage(AudioUsageKind.Game).Build();
                soundPool = new SoundPool.Builder().SetMaxStreams(3).SetAudioAttributes(audioAttrib).Build();

                // Load returns a pool sample id, not the resource id, and PlaySound expects that
                // sample id.
                ResSoundId = soundPool.Load(context, resSoundId, 1);
            }
            else
            {

                soundPool = new SoundPool(3, Android.Media.Stream.Music, 1);
                ResSoundId = soundPool.Load(context, resSoundId, 1);
            }
        }

        public void PlaySound(int resSoundId)
        {
            // Full volume on both channels, priority 1, no loop, normal playback rate.
            this.soundPool.Play(resSoundId, 1, 1, 1, 0, 1);
        }

        public void LoadSound(int resSoundId, int priority = 1)
        {
            ResSoundId = soundPool.Load(_context, resSoundId, priority);
        }

        public void Release()
        {
            this.soundPool.Release();
        }
    }





}
