// Stand-in for Mono.Android's Android.Bluetooth and Android.Media: the device's Bluetooth name,
// and a sound pool that hands out sample and stream ids (no sound is played).
using System.Collections.Generic;
using Android.Content;
using StandIn;

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>Null on a device without Bluetooth (no bluetoothName in device.json).</summary>
        public static BluetoothAdapter DefaultAdapter => Phone.Info.BluetoothName == null ? null : new BluetoothAdapter();
        public string Name => Phone.Info.BluetoothName;
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3 }
    public enum AudioContentType { Music = 2 }
    public enum AudioUsageKind { Game = 14 }

    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetUsage(AudioUsageKind usage) => this;
            public AudioAttributes Build() => new();
        }
    }

    public class SoundPool : Java.Lang.Object
    {
        readonly HashSet<int> samples = new();
        int nextSample, nextStream;
        bool released;

        public SoundPool(int maxStreams, Stream streamType, int srcQuality) { }

        public class Builder : Java.Lang.Object
        {
            public Builder SetMaxStreams(int maxStreams) => this;
            public Builder SetAudioAttributes(AudioAttributes attributes) => this;
            public SoundPool Build() => new(1, Stream.Music, 0);
        }

        /// <summary>A sample id for the resource; the resource must be one of the app's.</summary>
        public int Load(Context context, int resId, int priority)
        {
            if (Phone.Res.Name(resId) == null) throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resId.ToString("x"));
            samples.Add(++nextSample);
            return nextSample;
        }

        /// <summary>A stream id, or 0 when the sample id is not one this pool gave.</summary>
        public int Play(int soundId, float leftVolume, float rightVolume, int priority, int loop, float rate) =>
            !released && samples.Contains(soundId) ? ++nextStream : 0;

        public void Release() { released = true; samples.Clear(); }
    }
}
