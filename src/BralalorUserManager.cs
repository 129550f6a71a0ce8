/*
 * Exposes login, registration and logout as Unity events for UI code. Each operation has its own
 * BralalorUserRequest. Awake wires each request's success and error events to private handlers,
 * which re-raise them on the manager's public events and pass the request so listeners can read
 * its Error. Awake also publishes the singleton and clears the stored user, so each start begins
 * signed out.
 */
using UnityEngine;

using Parse;

using UnityEngine.Events;


public class BralalorUserEvent : UnityEvent<BralalorUserRequest> { }

public class BralalorUserManager : MonoBehaviour
{
    public static BralalorUserManager Instance;

    BralalorUserRequest LoginRequest = new BralalorUserRequest();
    BralalorUserRequest RegisterRequest = new BralalorUserRequest();

    public BralalorUserEvent OnLoginSuccessful = new BralalorUserEvent();
    public BralalorUserEvent OnRegisterSuccessful = new BralalorUserEvent();

    public BralalorUserEvent OnLoginError = new BralalorUserEvent();
    public BralalorUserEvent OnRegisterError = new BralalorUserEvent();

    public BralalorUserEvent OnLogout = new BralalorUserEvent();
    /// <summary>
    /// Awake must run before Login or Register is called, or the request results reach no listener.
    /// </summary>
    void Awake()
    {
        Instance = GetComponent<BralalorUserManager>();
        BralalorUser.Reset();

        LoginRequest.OnRequestSuccessful.AddListener(onLoginSuccessful);
        LoginRequest.OnRequestError.AddListener(onLoginError);


        RegisterRequest.OnRequestSuccessful.AddListener(onRegisterSuccessful);
        RegisterRequest.OnRequestError.AddListener(onRegisterError);
    }

    /// <summary>
    /// Returns at once; the outcome arrives later through OnLoginSuccessful or OnLoginError.
    /// </summary>
    public void Login(string username, string password)
    {
        LoginRequest.LoginRequest(username, password);

    }

    /// <summary>
    /// Only raises OnLogout, passing the login request; it does not clear BralalorUser.
    /// </summary>
    public void Logout()
    {
        onLogout();
    }

    public void Register(string username, string email, string password)
    {
        RegisterRequest.RegisterRequest(username, email, password);
    }

    void onLoginSuccessful(BralalorUserRequest request)
    {

        // LoginRequest is the same object as request, since only that request's events call this
        // handler.
        if (OnLoginSuccessful != null)
            OnLoginSuccessful.Invoke(LoginRequest);
    }

    void onRegisterSuccessful(BralalorUserRequest request)
    {
        if (OnRegisterSuccessful != null)
            OnRegisterSuccessful.Invoke(RegisterRequest);
    }

    void onLoginError(BralalorUserRequest request)
    {
        if (OnLoginError != null)
            OnLoginError.Invoke(LoginRequest);
    }

    void onRegisterError(BralalorUserRequest request)
    {
        if (OnRegisterError != null)
            OnRegisterError.Invoke(RegisterRequest);
    }

    void onLogout()
    {
        if (OnLogout != null)
            OnLogout.Invoke(LoginRequest);


    }
}
