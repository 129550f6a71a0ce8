using UnityEngine;

public class BralalorUser
{
    public static bool isRememberUser
    {
        get
        {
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

    public static string Password
    {
        get
        {
            return PlayerPrefs.GetString("BralalorPassword");
        }

        set
        {
            PlayerPrefs.SetString("BralalorPassword", value);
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

    public static void Reset()
    {
        Username = string.Empty;
        Password = string.Empty;
        Token = string.Empty;
    }
}
