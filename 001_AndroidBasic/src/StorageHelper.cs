/*
 * Static helpers for an Android app: JSON conversion through Newtonsoft, text files kept under the
 * Xamarin.Essentials app data directory, filename cleanup, readable byte sizes and opening a
 * folder through a view intent. The three file methods each resolve a bare name against the same
 * directory, so a name saved by one is found by the others. No state is shared between calls.
 */
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Android.Basic
{
    public class StorageHelper
    {
        public static string SerializeObjectToString(object ModelValue)
        {
            // Uses default Newtonsoft settings; a null argument yields the text "null".
            return JsonConvert.SerializeObject(ModelValue);
        }

        public static T DeserializeStringToObject<T>(string value)
        {
            // Malformed JSON throws, and the text "null" yields default(T).
            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// Await it before reading or writing the same file again. File.CreateText truncates any
        /// existing file.
        /// </summary>
        public static async Task SaveTextAsync(string fileName,string content)
        {
            // Path.Combine returns fileName unchanged when it is rooted, so an absolute path
            // escapes the app data directory.
            var filename = Path.Combine(FileSystem.AppDataDirectory, fileName);
            using (StreamWriter writer = File.CreateText(filename))
            {
                await writer.WriteAsync(content);
            }
        }

        public static async Task DeleteTextAsync(string fileName)
        {
            // The delay only gives the method an await; the existence check and delete run
            // synchronously.
            await Task.Delay(1);
            var filename = Path.Combine(FileSystem.AppDataDirectory, fileName);
            if (filename != null)
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
        }
        public static async Task<string> GetTextAsync(string fileName)
        {
            // A missing file returns this empty string, so callers cannot tell it from an empty
            // file.
            string result = "";
            var filename = Path.Combine(FileSystem.AppDataDirectory, fileName);
            if (filename != null)
            {
                if (File.Exists(filename))
                {
                    using (StreamReader streamReader = new StreamReader(filename))
                    {
                        result = await streamReader.ReadToEndAsync();
                    }
                }
            }
            return result;


        }


        public static bool IsValidFilename(string fileName)
        {
            // True only for a non-empty name containing none of the platform's invalid filename
            // characters.
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;


        }
        public static string GetValidFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            if (IsValidFilename(fileName))
                return fileName;


            foreach (var item in Path.GetInvalidFileNameChars())
            {
                // Invalid characters are removed, not replaced, so "a/b" becomes "ab"; a name made
                // only of invalid characters comes back empty.
                fileName = fileName.Replace(item.ToString(), "");
            }
            return fileName;

        }

        /// <summary>
        /// Uses binary units, each step 1024 times the last; a negative value falls through to the
        /// byte branch, so -5 gives "-5 B".
        /// </summary>
        public static string ConvertSize(long value)
        {
            if (value==0)
            {
                return "0 B";
            }
            var round = 2;
            var TB = Math.Round(value / 1099511627776.0, round);
            var GB = Math.Round(value / 1073741824.0, round);
            // Rounding can promote a value: 1048575 bytes is 0.999999 MB, rounds to 1 and prints
            // "1 MB".
            var MB = Math.Round(value / 1048576.0, round);
            var KB = Math.Round(value / 1024.0, round);
            // Comparisons use the rounded value, so exactly 1024 bytes gives "1 KB"; 1536 bytes
            // gives "1.5 KB".
            if (TB >= 1)
                return $"{TB} TB";
            if (GB >= 1)
                return $"{GB} GB";
            if (MB >= 1)
                return $"{MB} MB";
            if (KB >= 1)
                return $"{KB} KB";
            else
                return $"{Math.Round((double)value,round)} B";
        }



        public static void OpenFolder(Context context,string path)
        {

          // The path is parsed as a URI string, so it needs a scheme such as content or file to
          // resolve.
          Android.Net.Uri selectedUri = Android.Net.Uri.Parse(path);
          var intent = new Intent(Intent.ActionView);
          // Tries the "resource/folder" type first; if no activity resolves it, falls back to the
          // document-directory type, and does nothing when no activity handles that either.
          intent.SetDataAndType(selectedUri, "resource/folder");

        // Check if any activity available to handle the intent!
        if (intent.ResolveActivityInfo(context.PackageManager, 0) != null)
            context.StartActivity(intent);
        else
        {
            Intent i = new Intent(Intent.ActionView);
            Android.Net.Uri myUri = Android.Net.Uri.Parse(path);
            i.SetDataAndType(myUri, "vnd.android.document/directory");
            try
            {
                // The first intent needs no try because it starts only after an activity resolved;
                // here a missing handler is swallowed and the caller gets no signal.
                context.StartActivity(i);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        }
    }

}
