/*
 * Callback contract for Google sign-in: a token on success, a message and exception on failure, or
 * a cancel notice.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Plugin.Media;
using System;
using System.Net.Http;
using System.Security.Cryptography;

namespace EventApp.Core.HelperClasses
{
    public interface IGoogleAuthenticationDelegate
    {
        void OnAuthenticationCompleted(GoogleOAuthToken token);
        void OnAuthenticationFailed(string message, Exception exception);
        void OnAuthenticationCanceled();
    }
}
