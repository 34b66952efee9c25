/*
 * Launches the system speech recognizer, asking for one free-form result in the device's default
 * language; the result arrives through the activity's OnActivityResult with request code 10.
 */
using Android.App;
using Android.Content;
using Android.Speech;
using System.Collections.Generic;
using Java.Util;

namespace Android.Basic.Helpers
{
    public class SpeechHelper
    {
        private static readonly int VOICE = 10;
        public static List<string> Permissions = new List<string>();
        /// <summary>
        /// The context must be an Activity, since the intent is started with
        /// StartActivityForResult.
        /// </summary>
        public static void StartRecordingAndRecognizing(Context context, string title = "Speak now")
        {
            Intent speech = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            speech.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
            speech.PutExtra(RecognizerIntent.ExtraPrompt, title);
            // Silence of 1.5 s may end input; at least 15 s of recording is requested.
            speech.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
            speech.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
            speech.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
            speech.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
            speech.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default.ToLanguageTag());
            (context as Activity).StartActivityForResult(speech, VOICE);
        }
    }
}
