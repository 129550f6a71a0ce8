/*
 * Downloads a featured world by id, then the image and atmo file the world lists, and saves the
 * atmo under Launcher.FeaturedWorldsPath. GetFeaturedWorld runs as a coroutine. It fetches the
 * world JSON and reads the first image URL and the first atmo's URL and sid. It then waits for
 * both downloads, writes the atmo bytes to a file named after the sid, and raises
 * onRequestFeaturedWorldSuccessfull with the parsed world. IsInsideFolder guards that write. A
 * request error, or a KeyNotFoundException while reading the fields, is logged and ends the
 * coroutine before the event is raised.
 */
using UnityEngine;
using System.IO;

using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace Bralalor
{
    public class WorldRequestEvent : UnityEvent<JSONNode> { }

    public class WorldsRequestManager : MonoBehaviour
    {
        public WorldRequestEvent onRequestFeaturedWorldSuccessfull { get; private set; }

        private IEnumerator GetFeaturedWorld(int id)
        {
            WWW worldRequest = new WWW("https://backend.example/v1/worlds/" + id);

            yield return worldRequest;

            string imageURL = string.Empty;
            string atmoURL = string.Empty;
            string atmoName = string.Empty;

            // A failed world request is disposed and ends the coroutine, so nothing further is
            // downloaded or raised.
            if (!string.IsNullOrEmpty(worldRequest.error))
            {
                Debug.LogError("Request error: " + worldRequest.error);
                worldRequest.Dispose();
                yield break;
            }
            
            Debug.Log(worldRequest.text);

            var worldResponse = JSON.Parse(worldRequest.text);

            // The text has already been parsed, so the request can be released before the
            // follow-up downloads.
            worldRequest.Dispose();

            try
            {
                imageURL = worldResponse["images"][0]["image"]["url"].Value;
                atmoURL = worldResponse["atmos"][0]["file"]["url"].Value;
                atmoName = worldResponse["atmos"][0]["sid"].Value;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogError("Error: " + e.Message);
                yield break;
            }

            // Both downloads are created before either is awaited, so they run at the same time;
            // the two yields then wait for the image and then the atmo.
            WWW imageRequest = new WWW(imageURL);
            WWW atmoRequest = new WWW(atmoURL);

            yield return imageRequest;
            yield return atmoRequest;

            // An error on either download ends the coroutine without writing the file or raising
            // the event.
            if (!string.IsNullOrEmpty(imageRequest.error) || !string.IsNullOrEmpty(atmoRequest.error))
            {
                Debug.LogError("Request Error: " + imageRequest.error + " " + atmoRequest.error);
                imageRequest.Dispose();
                atmoRequest.Dispose();
                yield break;
            }

            try
            {
                // atmoName comes from the response, so the combined path is checked before
                // writing; FileMode.Create replaces an existing file of the same name.
                var atmoPath = Path.Combine(Launcher.FeaturedWorldsPath, atmoName + ".atmo");
                if (!IsInsideFolder(Launcher.FeaturedWorldsPath, atmoPath))
                {
                    Debug.LogError("Write error!: invalid atmo name " + atmoName);
                }
                else
                {
                    using (FileStream atmoFile = new FileStream(atmoPath, FileMode.Create, FileAccess.Write))
                    {
                        atmoFile.Write(atmoRequest.bytes, 0, atmoRequest.bytes.Length);
                    }
                }
            }
            catch (IOException e)
            {
                // Write failures are only logged; the event below still fires with the parsed
                // world.
                Debug.LogError("Write error!: " + e.Data);
            }

            onRequestFeaturedWorldSuccessfull.Invoke(worldResponse);

            imageRequest.Dispose();
            atmoRequest.Dispose();
        }

        /// <summary>
        /// Resolves both paths to absolute form and compares prefixes case-insensitively. The
        /// folder gets exactly one trailing separator, so a sibling such as Worlds2 does not match
        /// Worlds. Example: folder C:/Worlds with sid ../x gives C:/Worlds/../x.atmo, which
        /// resolves to C:/x.atmo and is rejected. An empty folder stands for the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, System.StringComparison.OrdinalIgnoreCase);
        }
    }

}
