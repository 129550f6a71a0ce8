/*
 * Sends login and signup forms as HTTP POST requests and turns the JSON reply into success or
 * error events. Each call clears Error, posts the fields, and hands the request to
 * CoroutineManager. CoroutineManager waits for the request to finish and then runs
 * UserRequestCallBack. On success the callback stores the credentials and token in BralalorUser.
 * It then raises OnRequestSuccessful or OnRequestError with this object.
 */
using UnityEngine;
using UnityEngine.Events;


using BestHTTP;

using LitJson;

public class RequestEvent : UnityEvent<BralalorUserRequest> { }

public class BralalorUserRequest
{
    /// <summary>
    /// The environment variable overrides the base URL. The login and signup URLs are built by
    /// appending to it, so the base must end with a slash.
    /// </summary>
    private static readonly string AuthURL = System.Environment.GetEnvironmentVariable("BRALALOR_AUTH_URL") ?? "https://backend.example/v1/auth/";
    private static readonly string LoginURL = AuthURL + "login";
    private static readonly string RegisterURL = AuthURL + "signup";

    public RequestEvent OnRequestSuccessful;
    public RequestEvent OnRequestError;

    /// <summary>
    /// Holds the message of the latest failure; it is emptied when a request starts and stays empty
    /// on success.
    /// </summary>
    [HideInInspector]
    public string Error = string.Empty;

    public BralalorUserRequest()
    {
        OnRequestSuccessful = new RequestEvent();
        OnRequestError = new RequestEvent();
    }


    public void LoginRequest(string username, string password)
    {
        Error = string.Empty;

        HTTPRequest request = new HTTPRequest(new System.Uri(LoginURL), HTTPMethods.Post);

        request.AddField("username", username);
        request.AddField("password", password);

        request.Send();

        // The request itself is passed as the coroutine to wait on, so the callback runs only
        // after a response or a failure.
        CoroutineManager.Instance.StartCoroutine(request, () => UserRequestCallBack(request, username, password));
    }


    public void RegisterRequest(string username, string email, string password)
    {
        Error = string.Empty;

        HTTPRequest request = new HTTPRequest(new System.Uri(RegisterURL), HTTPMethods.Post);

        request.AddField("username", username);
        request.AddField("email", email);
        request.AddField("password", password);

        request.Send();

        // Signup shares the login callback, so on success the username, password and returned
        // token are stored the same way; the email is not kept.
        CoroutineManager.Instance.StartCoroutine(request, () => UserRequestCallBack(request, username, password));
    }


    void UserRequestCallBack(HTTPRequest request, string username, string password)
    {


        if (request.Exception != null)
        {
            Debug.LogError("Error Login" + request.Exception.Message);
            Error = request.Exception.Message;
            onRequestError();
        }
        else
        {

            // Errors are decided in this order: a transport exception, then an error key in the
            // reply body, then an empty token.
            if (JsonMapper.ToObject(request.Response.DataAsText).ContainsKey("error"))
            {
                JsonData valueJson = JsonMapper.ToObject(request.Response.DataAsText);
                Error = valueJson["error"].ToString();
                onRequestError();
            }
            else
            {
                
                JsonData valueJson = JsonMapper.ToObject(request.Response.DataAsText);

                // These are stored before the token check, so after a Token Error the prefs
                // already hold the new username and an empty token.
                BralalorUser.Username = username;
                BralalorUser.Password = password;                
                BralalorUser.Token = valueJson["token"].ToString();

                if(string.IsNullOrEmpty(BralalorUser.Token))
                {
                    Error = "Token Error";
                    onRequestError();
                    return;
                }

                onRequestSuccessful();
                
            }
        }
    }

    void onRequestSuccessful()
    {
        if (OnRequestSuccessful != null)
            OnRequestSuccessful.Invoke(this);
    }

    void onRequestError()
    {
        if (OnRequestError != null)
            OnRequestError.Invoke(this);
    }

}
