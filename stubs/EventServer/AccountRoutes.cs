// Part of the stand-in event platform server (see Program.cs): the app and its accounts, sign-in (MobileAuth, Client,
// the sign-in service's /mobileauth), the launcher's app look-ups, privacy policies and push registrations.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public static class AccountRoutes
    {
        static readonly Random random = new Random();

        public static void Map(Routes r)
        {
            var store = r.Store;

            r.Post("/Client/GetApplicationInfo", req =>
            {
                var app = store.Find("Apps", req.Int("appId"));
                return app == null ? null : Store.Out(req, app);
            });

            r.Get("/Client/GetCurrentUTC", req => new JValue(DateTime.UtcNow));

            // Sign-in with user name and password.
            r.Post("/MobileAuth/Auth", req =>
            {
                var account = store.AccountByName(req.Int("appId"), "Username", req["Username"]);
                if (account == null || (string)account["Password"] != req["Password"])
                    return Store.J(new { Valid = false, ErrorMessage = "The user name or password is incorrect." });
                if ((bool?)account["Blocked"] == true)
                    return Store.J(new { Valid = false, ErrorMessage = "This account is blocked." });
                return Store.J(new { Valid = true, SessionIdentifier = store.NewSession(account, 0) });
            });

            // Accounts the app creates on the phone, as the app's authentication mode asks.
            r.Post("/Client/CreateAccountPhoneAutoUsernameAndPassword", req => CreateAccount(store, req, null, null));
            r.Post("/Client/CreateAccountPhoneAutoPassword", req => CreateAccount(store, req, req["Username"], null));
            r.Post("/Client/CreateAccountPhoneNormal", req => CreateAccount(store, req, req["Username"], req["Password"]));

            // Accounts confirmed by e-mail: a code is "sent" (written on the server's console), then verified.
            r.Post("/Client/CreateAccountConfirmedEmail", req =>
            {
                var appId = int.Parse(req.Value("appid") ?? "0");
                var email = req.Value("Email");
                if (store.Find("Apps", appId) == null || string.IsNullOrWhiteSpace(email))
                    return Store.J(new { Success = false, ErrorCode = "InvalidEmail" });
                var account = store.AccountByName(appId, "Email", email) ?? NewAccount(store, appId, email, email, NewPassword(), req.Value("FirstName"), req.Value("LastName"));
                if ((bool?)account["Blocked"] == true)
                    return Store.J(new { Success = false, AccountResponse = "BlockedAccount", ErrorCode = "BlockedAccount" });
                var code = random.Next(100000, 1000000).ToString();
                account["PendingCode"] = code;
                Console.WriteLine("E-mail to " + email + ": your confirmation code is " + code);
                return Store.J(new { Success = true, Username = (string)account["Email"] });
            });

            r.Post("/Client/VerifyAccountConfirmedEmail", req =>
            {
                var account = store.AccountByName(int.Parse(req.Value("appid") ?? "0"), "Email", req.Value("Email"));
                if (account != null && (bool?)account["Blocked"] != true && (string)account["PendingCode"] == req.Value("Code"))
                {
                    account["PendingCode"] = null;
                    account["Confirmed"] = true;
                }
                return Verified(account, account != null && (string)account["PendingCode"] == null, "The code is not correct.");
            });

            r.Post("/Client/VerifyAccountConfirmedEmailByAuthService", req =>
            {
                var appId = int.Parse(req.Value("appid") ?? "0");
                var email = req.Value("Email");
                var issued = store.Items("SignInTokens").FirstOrDefault(t => (string)t["Token"] == req.Value("authtoken")
                    && string.Equals((string)t["Service"], req.Value("authenticationservice"), StringComparison.OrdinalIgnoreCase));
                issued?.Remove();
                var account = store.AccountByName(appId, "Email", email);
                if (issued != null && account == null && store.Find("Apps", appId) != null && !string.IsNullOrWhiteSpace(email))
                    account = NewAccount(store, appId, email, email, NewPassword(), "", "");
                if (issued != null && account != null && (bool?)account["Blocked"] != true)
                    account["Confirmed"] = true;
                return Verified(account, issued != null, "The sign-in was not accepted.");
            });

            r.Post("/Client/LogOnConfirmedEmail", req =>
            {
                var account = store.AccountByName(int.Parse(req.Value("appid") ?? "0"), "Email", req.Value("Email"));
                if (account == null || (string)account["Password"] != req.Value("Password"))
                    return Store.J(new { Valid = false, ErrorMessage = "The e-mail address or password is incorrect." });
                if ((bool?)account["Confirmed"] != true)
                    return Store.J(new { Valid = false, ErrorMessage = "Your account is not confirmed yet." });
                return Store.J(new { Valid = true, SessionIdentifier = store.NewSession(account, 0) });
            });

            // A link with a user's hash signs that user in.
            r.Post("/Client/VerifyUserHashAndObtainAuth", req =>
            {
                var app = store.Items("Apps").FirstOrDefault(a => (string)a["EncodedName"] == req.Value("AppEncodedName"));
                if (app == null)
                    return Store.J(new { Success = false });
                var account = store.Items("Accounts").FirstOrDefault(a => (int)a["AppId"] == (int)app["AppId"] && (string)a["UserHash"] == req.Value("UserHash"));
                if (account == null)
                    return Store.J(new { Success = true, UserDetails = new { IsValidHash = false } });
                return Store.J(new { Success = true, UserDetails = new { IsValidHash = true, SessionIdentifier = store.NewSession(account, 0), UserId = (string)account["UserId"] } });
            });

            // The sign-in service (Google, Microsoft): hands the app a token, which the platform accepts once.
            r.Get("/mobileauth/{service}", req =>
            {
                var token = Guid.NewGuid().ToString("N");
                store.List("SignInTokens").Add(new JObject { ["Service"] = req.RouteValues["service"], ["Token"] = token });
                return new Reply { Status = 302, Location = "eventapp://#access_token=" + token };
            });

            // Microsoft's sign-in (MSAL, code flow): the sign-in page sends a code to the app's redirect URI, and the
            // token route trades the code, once, for a token that the platform accepts.
            r.Get("/mobileauth/Microsoft/oauth2/v2.0/authorize", req =>
            {
                var code = Guid.NewGuid().ToString("N");
                store.List("SignInCodes").Add(code);
                return new Reply { Status = 302, Location = req["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(req["state"] ?? "") };
            });
            r.Post("/mobileauth/Microsoft/oauth2/v2.0/token", req =>
            {
                var code = store.List("SignInCodes").FirstOrDefault(c => (string)c == req["code"]);
                if (code == null)
                    return new Reply { Status = 400, Body = "{\"error\":\"invalid_grant\"}" };
                code.Remove();
                var token = Guid.NewGuid().ToString("N");
                store.List("SignInTokens").Add(new JObject { ["Service"] = "Microsoft", ["Token"] = token });
                var clientInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(Store.J(new { uid = token, utid = "common" }).ToString()));
                return Store.J(new { token_type = "Bearer", scope = req["scope"], expires_in = 60, access_token = token, client_info = clientInfo });
            });

            // The launcher finds apps by their code or encoded name, and reads an app's information.
            r.Post("/Container/GetContainerAppByCode", req => Container(store.Items("Apps").FirstOrDefault(a => string.Equals((string)a["AppCode"], req["code"], StringComparison.OrdinalIgnoreCase))));
            r.Post("/Container/GetAppByEncodedName", req => Container(store.Items("Apps").FirstOrDefault(a => (string)a["EncodedName"] == req["encodedName"])));
            r.Post("/Container/GetContainerAppInfo", req =>
            {
                var app = store.Items("Apps").FirstOrDefault(a => (string)a["EncryptedAppId"] == req["encryptedAppId"]);
                return app == null ? Store.J(new { Success = false }) : Store.Out(req, app);
            });

            // Privacy policy: the newest of the app's policies; accepting it is recorded on the account.
            r.Post("/PrivacyPolicy/GetCurrentPolicy", req => CurrentPolicy(store, int.Parse(req.Value("appId") ?? "0")));
            r.Get("/PrivacyPolicy/GetCurrentPolicy", req => CurrentPolicy(store, req.Session?.AppId ?? 0));
            r.Get("/PrivacyPolicy/GetPrivacyPolicyInformationCombined", req =>
            {
                var account = store.Account(req.Session);
                if (account == null)
                    return new Reply { Status = 401 };
                var policy = CurrentPolicy(store, req.Session.AppId);
                var accepted = account["AcceptedPolicies"] is JArray list && list.Any(id => (int)id == (int)policy["Id"]);
                return Store.J(new { NewPolicy = (int)policy["Id"] > 0 && !accepted, PolicyId = (int)policy["Id"], Policy = (string)policy["PolicyText"] });
            });
            r.Post("/PrivacyPolicy/AcceptPolicy", req =>
            {
                var account = store.Account(req.Session);
                var policyId = int.Parse(req.Value("policyId") ?? "0");
                if (account == null || !store.Items("Policies").Any(p => (int)p["Id"] == policyId && (int)p["AppId"] == req.Session.AppId))
                    return new Reply { Status = account == null ? 401 : 400 };
                if (!(account["AcceptedPolicies"] is JArray accepted))
                    account["AcceptedPolicies"] = accepted = new JArray();
                if (!accepted.Any(id => (int)id == policyId))
                    accepted.Add(policyId);
                return null;
            });

            // Push: the account's devices and whether it wants pushes.
            foreach (var platform in new[] { "RegisterIPhone", "RegisterAndroid", "RegisterAndroidFCM", "RegisterWindows", "Unregister" })
            {
                r.Post("/PushNotification/" + platform, req =>
                {
                    var account = store.Account(req.Session);
                    if (account == null)
                        return Store.J(new { Success = false });
                    if (!(account["Devices"] is JArray devices))
                        account["Devices"] = devices = new JArray();
                    foreach (var old in devices.Where(d => (string)d["Uri"] == req["uri"]).ToList())
                        old.Remove();
                    if (platform != "Unregister")
                        devices.Add(new JObject { ["Platform"] = platform.Substring("Register".Length), ["Uri"] = req["uri"] });
                    return Store.J(new { Success = true });
                });
            }
            r.Post("/PushNotification/GetPushNotificationPermission", req =>
            {
                var account = store.Account(req.Session);
                return account == null ? new Reply { Status = 401 } : Store.J(new { push = (bool?)account["AllowPush"] ?? true });
            });
            r.Post("/PushNotification/SetPushNotificationPermission", req =>
            {
                var account = store.Account(req.Session);
                if (account == null || !bool.TryParse(req["allowPush"], out var allow))
                    return Store.J(new { Success = false });
                account["AllowPush"] = allow;
                return Store.J(new { Success = true });
            });
        }

        static JObject Container(JObject app)
        {
            return app == null ? Store.J(new { Success = false, ErrorMessage = "No app has this code." }) : Store.J(new { Success = true, ApplicationId = (string)app["EncryptedAppId"] });
        }

        static JObject CreateAccount(Store store, Req req, string username, string password)
        {
            var appId = req.Int("appid");
            if (store.Find("Apps", appId) == null)
                return Store.J(new { Success = false, ErrorCode = "UnknownApplication" });
            if (username != null && store.AccountByName(appId, "Username", username) != null)
                return Store.J(new { Success = false, ErrorCode = "UsernameTaken" });
            username = username ?? "user" + (store.Items("Accounts").Count() + 1) + random.Next(1000, 10000);
            var account = NewAccount(store, appId, username, null, password ?? NewPassword(), req["FirstName"], req["LastName"]);
            account["Confirmed"] = true;
            return Store.J(new { Success = true, Username = username, Password = (string)account["Password"] });
        }

        static JObject NewAccount(Store store, int appId, string username, string email, string password, string firstName, string lastName)
        {
            var id = Guid.NewGuid().ToString();
            return store.Add("Accounts", new JObject
            {
                ["AppId"] = appId,
                ["UserId"] = id,
                ["UserHash"] = Guid.NewGuid().ToString("N"),
                ["Username"] = username,
                ["Email"] = email,
                ["Password"] = password,
                ["FirstName"] = firstName ?? string.Empty,
                ["LastName"] = lastName ?? string.Empty,
                ["Confirmed"] = false,
            });
        }

        static string NewPassword()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        static JObject Verified(JObject account, bool passed, string error)
        {
            if (account != null && (bool?)account["Blocked"] == true)
                return Store.J(new { Success = false, AccountResponse = "BlockedAccount", ErrorCode = "BlockedAccount" });
            if (account == null || !passed || (bool?)account["Confirmed"] != true)
                return Store.J(new { Success = false, AccountResponse = "NotConfirmed", ErrorCode = error });
            return Store.J(new { Success = true, AccountResponse = "Confirmed", Password = (string)account["Password"] });
        }

        static JObject CurrentPolicy(Store store, int appId)
        {
            var policy = store.Items("Policies").Where(p => (int)p["AppId"] == appId).OrderByDescending(p => (int)p["Id"]).FirstOrDefault();
            return policy == null ? Store.J(new { Id = 0, PolicyText = string.Empty }) : Store.J(new { Id = (int)policy["Id"], PolicyText = (string)policy["PolicyText"] });
        }
    }
}
