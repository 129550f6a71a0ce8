/*
 * Holds the signed-in user. The remember flag, username and token persist in PlayerPrefs across
 * runs, while the password lives only in a static field for the running process.
 */
using UnityEngine;

public class BralalorUser
{
    public static bool isRememberUser
    {
        get
        {
            // An unset key reads as 0, so the flag defaults to false until it is set.
            return PlayerPrefs.GetInt("isRememberUser") == 1;
        }

        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isRememberUser", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isRememberUser", 0);
            }
        }
    }

    public static string Username
    {
        get
        {
            return PlayerPrefs.GetString("BralalorUsername");
        }

        set
        {
            PlayerPrefs.SetString("BralalorUsername", value);
        }
    }

    // Kept in memory only, for the programs this start launches; a login sets it again.
    static string password = string.Empty;
    public static string Password
    {
        get
        {
            return password;
        }

        set
        {
            password = value;
        }
    }

    public static string Token
    {
        get
        {
            return PlayerPrefs.GetString("BralalorUserToken");
        }

        set
        {
            PlayerPrefs.SetString("BralalorUserToken", value);
        }
    }

    static string createAt;
    public static string CreateAt
    {
        get
        {
            return createAt;
        }
    }

    /// <summary>
    /// Empties username, password and token. The prefs entries are overwritten with empty strings
    /// rather than deleted, so the getters return empty strings afterwards.
    /// </summary>
    public static void Reset()
    {
        Username = string.Empty;
        Password = string.Empty;
        Token = string.Empty;
        // Clears the password that earlier versions kept in the prefs.
        PlayerPrefs.SetString("BralalorPassword", string.Empty);
    }
}
