/*
 * Reads and writes a user info text file named data.vox in a Files folder two directory levels
 * above Application.dataPath.
 */
using UnityEngine;

using System.IO;
using System;

public class BralalorUserEncoding : MonoBehaviour
{

    static string GetUserInfo()
    {
        // Example: a dataPath of C:/Game/Build/Game_Data gives the folder C:/Game, so the file is
        // C:/Game/Files/data.vox. A missing file yields an empty string.
        string folderPath = Directory.GetParent(Directory.GetParent(Application.dataPath).ToString()).ToString() + "/Files/data.vox";
        string userInfo = string.Empty;

        if (File.Exists(folderPath))
        {

            using (StreamReader sr = new StreamReader(File.Open(folderPath, FileMode.Open)))
            {
                userInfo = sr.ReadToEnd();
            }
        }

        return userInfo;

    }

    public static void SetUserInfo(string userInfo)
    {
        try
        {
            string folderPath = Directory.GetParent(Directory.GetParent(Application.dataPath).ToString()).ToString() + "/Files/data.vox";

            // A null or empty value deletes the file instead of writing an empty one. Any
            // exception, such as a missing Files folder, is logged and not rethrown.
            if (string.IsNullOrEmpty(userInfo))
            {
                File.Delete(folderPath);
            }
            else
            {
                File.WriteAllText(folderPath, userInfo);
            }
        }
        catch (Exception error)
        {
            Debug.Log(error);
        }

    }
    public static void TryAuthenticating()
    {

    }
}
