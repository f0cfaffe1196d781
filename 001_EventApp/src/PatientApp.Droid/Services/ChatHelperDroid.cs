/*
 * Starts the chat connection for the current app and keeps a local SQLite copy of chat messages
 * and chat participants. InitializeChat reads the app id, tokens and event id from secure storage
 * and refreshes participants. Then, under a lock, it builds the static ChatFacade, stores the
 * backlog it returns and broadcasts progress through MessagingCenter. NewMessageHandler takes live
 * messages from the facade and either stores them in the current database and alerts the user, or
 * writes them into another app's database file. The static flags, LastKey and facade are shared by
 * every caller, and OnDestroy resets them.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using EventApp.HelperClasses;
using EventApp.Core.HelperClasses;
using RenleDex.Forms.Interfaces;
using Plugin.Connectivity;
using System.Diagnostics;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using RenleDex.Forms.Models;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Pages;
using System.Collections.Generic;
using RenleDex.Forms.PageModels;
using RenleDex.ChatLib;
using Plugin.Connectivity.Abstractions;
using Android.Runtime;

namespace EventApp
{

    /// <summary>
    /// The BIND_JOB_SERVICE permission lets the system job scheduler bind this service when work is
    /// enqueued through enqueueWork.
    /// </summary>
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class ChatHelperDroid : JobIntentService, IChatHelper
    {
        /// <summary>
        /// Only set and read through setIsComeFromAPNPush and getIsComeFromAPNPush.
        /// </summary>
        public static bool IsAPNPush { get; set; }
      
        /// <summary>
        /// Filled during initialization and returned by getAuthToken; NewMessageHandler uses the
        /// separate AuthToken field instead.
        /// </summary>
        private static string _authToken;
        /// <summary>
        /// Key of the newest stored message; it is passed to InitChat to resume from there, and
        /// NewMessageHandler skips a message that carries this key.
        /// </summary>
        public static string LastKey { get; private set; }

        /// <summary>
        /// Raised before any slow work in InitializeChat so that later calls return early; cleared
        /// on success, on failure and in OnDestroy.
        /// </summary>
        public static bool IsChatInitializing { get; set; }
        public static bool IsChatInitialized { get; set; }

        /// <summary>
        /// Created by InitializeChat and set to null in OnDestroy; FeedResult and getClientGuid
        /// dereference it, so they need a completed initialization.
        /// </summary>
        private static ChatFacade chatFacade;
        /// <summary>
        /// An instance field, so it only serializes InitializeChat runs on the same service
        /// instance.
        /// </summary>
        private object myLock = new object();

        public Action ChatInitializing;
        public Action<bool> ChatInitializationFinished;

        private static string AuthToken;
        private static int GlobleEventId;
        private static string pushAppId;
        private int AppId { get; set; }

        public static bool isAppStarted = false;
        /// <summary>
        /// When set false through setIsInitApproved, InitializeChat returns before touching the
        /// facade or the flags.
        /// </summary>
        public static bool isInitApproved = true;

        public static System.Collections.ObjectModel.ObservableCollection<Models.ActivityFeedModel> FeedResult
        {
            get { return chatFacade.feedResult; }
        }

        /// <summary>
        /// The awaited storage and API calls happen before the lock, because C# forbids await
        /// inside a lock body; inside the lock, storage reads block on .Result instead.
        /// </summary>
        public async System.Threading.Tasks.Task InitializeChat()
        {
            await System.Threading.Tasks.Task.Run(async () =>
              {
                  AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                  AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
                  // A missing event id converts to 0, while a non-numeric one throws a
                  // FormatException that escapes this method.
                  GlobleEventId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")));
                  await APIClient.getInstance().GetParticipants(AuthToken, GlobleEventId);
                  lock (myLock)
                  {
                      // Each early return leaves the flags untouched: when offline, when not
                      // approved, when already initialized or initializing, or when no participant
                      // with an owning user id is stored.
                      if (!CrossConnectivity.Current.IsConnected)
                      {
                          return;
                      }

                      if (!isInitApproved)
                      {
                          return;
                      }

                      if (IsChatInitialized || IsChatInitializing)
                      {
                          return;
                      }

                      var pi = SQLClient.getInstance().GetParticipantInformation();
                      if (pi == null || string.IsNullOrWhiteSpace(pi.OwningUserId))
                      {
                          return;
                      }
                      var startTime = DateTime.Now;

                      // Marks initialization as started before anything slow, and announces it to
                      // subscribers of "ChatInit".
                      IsChatInitializing = true;
                      ChatInit chatInit = new ChatInit() { isInitializing = IsChatInitializing, isInitilized = IsChatInitialized };
                      MessagingCenter.Send(chatInit, "ChatInit");

                      Core.HelperClasses.ConstantsManager constantsManager = new Core.HelperClasses.ConstantsManager();

                      ChatSettings chatSettings = new ChatSettings();
                      chatSettings.FirebaseApiKey = constantsManager.GetFirebaseApiKey();
                      chatSettings.AppId = constantsManager.GetAppId();
                      chatSettings.FirebaseBaseUrl = constantsManager.GetFirebaseBaseUrl();
                      chatSettings.RenleDexBaseUrl = constantsManager.GetBaseUri();
                      chatSettings.UserId = pi.OwningUserId;

                      // Values are stored per app through GetFormattedAppString, so each app keeps
                      // its own last key and tokens.
                      LastKey = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "LastKey")).Result;
                      _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

                      // Instantiate chat facade with settings
                      chatFacade = new ChatFacade(chatSettings);

                      // The static handler is attached here and detached in OnDestroy.
                      chatFacade.NewMessage += NewMessageHandler;
                      // The stored refresh token and client guid are handed to the facade; after a
                      // successful InitChat they are written back, so any values the facade
                      // updated persist for the next start.
                      chatFacade.RefreshToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "RefreshToken")).Result;
                      chatFacade.ClientGuid = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "ClientGuid")).Result;

                      try
                      {
                          // A false result is turned into an exception so that it goes through the
                          // same catch path, which resets both flags.
                          bool success = chatFacade.InitChat(_authToken, LastKey).Result;
                          if (!success)
                              throw new Exception("Firebase error");
                          AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "RefreshToken"), chatFacade.RefreshToken);
                          AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "ClientGuid"), chatFacade.ClientGuid);

                          List<RenleDex.Forms.Models.ChatMessage> messages = new List<RenleDex.Forms.Models.ChatMessage>();
                          List<ChatParticipant> participants = new List<ChatParticipant>();
                          // The facade's result holds the backlog of messages fetched during
                          // InitChat.
                          if (chatFacade.result.Count != 0)
                          {
                              // Add received messages to SQLlite
                              foreach (var result in chatFacade.result)
                              {
                                  var message = new RenleDex.Forms.Models.ChatMessage
                                  {
                                      FromPId = result.FrPId,
                                      ToPId = result.ToPId,
                                      Timestamp = result.Time,
                                      Body = result.Msg,
                                      Key = result.Key,
                                      ClientGuid = result.ClientGuid
                                  };
                                  // A message is stored only if its key is not already in the chat
                                  // database and it was not sent from this client, which is
                                  // identified by the facade's ClientGuid.
                                  if (!ChatSQLClient.getInstance().MessageExistsInChat(message.Key))
                                  {
                                      if (message.ClientGuid != chatFacade.ClientGuid)
                                          messages.Add(message);
                                  }

                                  // Builds one entry per sender, whether or not its message is
                                  // stored. Later messages overwrite LastMessageReceived, so for
                                  // sender 7 with results at 10:00 and then 10:05, the entry ends
                                  // at 10:05 local time. LastMessageRead starts at 1 January 1999.
                                  int index = participants.FindIndex(x => x.Id == message.FromPId);
                                  if (index == -1)
                                  {
                                      participants.Add(new ChatParticipant
                                      {
                                          Id = message.FromPId,
                                          LastMessageReceived = message.Timestamp.ToLocalTime(),
                                          LastMessageRead = new DateTime(1999, 1, 1),
                                      });
                                  }
                                  else
                                  {
                                      participants[index].LastMessageReceived = message.Timestamp.ToLocalTime();
                                  }

                                  // When the sender is the local participant, the recipient is
                                  // added as a chat participant and marked read as of now, so that
                                  // conversation does not count as unread.
                                  if (pi.participantId == message.FromPId && !ChatSQLClient.getInstance().ParticipantExistsInChat(message.ToPId))
                                  {
                                      ChatSQLClient.getInstance().SaveChatParticipant(new ChatParticipant
                                      {
                                          Id = message.ToPId,
                                          LastMessageReceived = message.Timestamp.ToLocalTime(),
                                          LastMessageRead = new DateTime(1999, 1, 1),
                                      });

                                      ChatSQLClient.getInstance().ChangeLastMessageRead(message.ToPId, DateTime.Now.ToLocalTime());
                                  }
                              }

                              // LastKey moves to the key of the last newly stored message; when
                              // none is new, the previously read key is saved back unchanged.
                              if (messages.Count > 0)
                                  LastKey = messages[messages.Count - 1].Key;

                              AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "LastKey"), LastKey);

                              ChatSQLClient.getInstance().SaveAllMessages(messages);

                              foreach (var participant in participants)
                              {
                                  ChatSQLClient.getInstance().SaveChatParticipant(participant);
                              }
                          }

                          // ci is built after the flags change, so "ChatInit" subscribers see the
                          // initialized state.
                          IsChatInitialized = true;
                          IsChatInitializing = false;
                          ChatInit ci = new ChatInit();
                          ci.isInitializing = IsChatInitializing;
                          ci.isInitilized = IsChatInitialized;

                          Utils.participantListLoaded = true;
                          MessagingCenter.Send(new ChatStartMessage(), "ParticipantsLoaded");
                          MessagingCenter.Send(ci, "ChatInit");
                          MessagingCenter.Send(new ChatStartMessage(), "UnreadMessageCounter");

                      }
                      catch (Exception e)
                      {
                          // Clearing both flags lets a later call retry from the start; the user
                          // is only told through "ChatStartMessage" while ForegroundChecker
                          // reports the app in the foreground.
                          IsChatInitialized = false;
                          IsChatInitializing = false;
                          Console.WriteLine("error: " + e.Message + " Stack trace:" + e.StackTrace);
                          if (ForegroundChecker.get().isForeground())
                          {
                              MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                          }
                      }
                  }
              });

        }
        /// <summary>
        /// Handles each live message raised by the facade's NewMessage event. Any exception is
        /// swallowed, so a failed message is simply dropped.
        /// </summary>
        public static void NewMessageHandler(object sender, ChatMessageEventArgs m)
        {
            RenleDex.Forms.Models.ChatMessage chatMessage;
            try
            {
                // These are re-read for every message and stored in the static fields that the
                // background participant fetch below uses.
                int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;
                GlobleEventId = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result);

                // Skips an empty key, a key equal to LastKey, a message sent from this client and
                // a key already in the database.
                if (m.Key == null || m.Key == "" || m.Key == LastKey)
                {
                    return;
                }

                if (chatFacade.ClientGuid == m.Message.ClientGuid)
                {
                    return;
                }

                if (ChatSQLClient.getInstance().MessageExistsInChat(m.Key))
                {
                    return;
                }

                chatMessage = new RenleDex.Forms.Models.ChatMessage
                {
                    FromPId = m.Message.FrPId,
                    ToPId = m.Message.ToPId,
                    Timestamp = m.Message.Time,
                    Body = m.Message.Msg,
                    Key = m.Key
                };

                // Kept in a static field and used to name the database file in the other-app
                // branch.
                pushAppId = m.Message.AppId;

                // Messages for the current app id go to the active database; messages for any
                // other app id are written into that app's database file.
                if (m.Message.AppId.Equals(Utils.SetAppId()))
                {
                    // An unknown sender triggers a background participant refresh that is not
                    // awaited, so saving the message below does not wait for it. If the sender is
                    // still missing afterwards, FrPNameDen is split at its first space, so "Ana
                    // Maria Lopez" gives FirstName "Ana" and LastName "Maria Lopez", and "Ana"
                    // alone leaves LastName empty.
                    if (ChatSQLClient.getInstance().GetParticipant(chatMessage.FromPId) == null)
                    {
                        //Add participant in SQLLite if not found.

                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            APIClient.getInstance().GetParticipants(AuthToken, GlobleEventId).Wait();
                            
                            if(ChatSQLClient.getInstance().GetParticipant(chatMessage.FromPId) == null)
                            {
                                var participantName = m.Message.FrPNameDen.Split(' ', 2);
                                Models.Participants participant = new Models.Participants
                                {
                                    FirstName = participantName[0],
                                    LastName = participantName.Length > 1 ? participantName[1] : string.Empty,
                                    ParticipantId = m.Message.FrPId
                                };

                                SQLClient.getInstance().SaveParticipants(participant);
                            }
                        });
                    }

                    ChatSQLClient.getInstance().SaveMessage(chatMessage);

                    // A new chat participant is created with the early LastMessageRead and
                    // announced only when ChatMainPage is on top; a known one just gets its
                    // LastMessageReceived updated.
                    if (!ChatSQLClient.getInstance().ParticipantExistsInChat(chatMessage.FromPId))
                    {
                        ChatSQLClient.getInstance().SaveChatParticipant(new ChatParticipant
                        {
                            Id = chatMessage.FromPId,
                            LastMessageReceived = chatMessage.Timestamp.ToLocalTime(),
                            LastMessageRead = new DateTime(1999, 1, 1),
                        });
                        var navstack = NavStack.GetNavigationStackTop();
                        var currentpage = navstack as ChatMainPage;
                        if (currentpage != null)
                        {
                            MessagingCenter.Send(new ChatParticipant() { Id = chatMessage.FromPId }, "ChatParticipant");
                        }
                    }
                    else
                    {
                        ChatSQLClient.getInstance().ChangeLastMessageReceived(chatMessage.FromPId, chatMessage.Timestamp.ToLocalTime());
                    }

                    // LastKey is persisted after the message is saved, so a redelivery of the same
                    // key stops at the first check.
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "LastKey"), m.Key);
                    LastKey = m.Key;

                    // An open ChatPage receives the raw message with its key attached.
                    var openChatPage = NavStack.GetNavigationStackTop() as ChatPage;
                    if (openChatPage != null)
                    {
                        m.Message.Key = m.Key;
                        MessagingCenter.Send(m.Message, "ChatMessage");
                    }

                    // A message sent by the local participant only ensures that the recipient is
                    // listed and marked read, then returns before any dialog and before the unread
                    // counter broadcast.
                    if (SQLClient.getInstance().GetParticipantInformation().participantId == chatMessage.FromPId)
                    {
                        if (!ChatSQLClient.getInstance().ParticipantExistsInChat(chatMessage.ToPId))
                        {
                            ChatSQLClient.getInstance().SaveChatParticipant(new ChatParticipant
                            {
                                Id = chatMessage.ToPId,
                                LastMessageReceived = chatMessage.Timestamp.ToLocalTime(),
                                LastMessageRead = new DateTime(1999, 1, 1),
                            });

                            ChatSQLClient.getInstance().ChangeLastMessageRead(chatMessage.ToPId, DateTime.Now.ToLocalTime());
                        }

                        return;
                    }


                    String notificationMessageText = Android.App.Application.Context.Resources.GetString(Resource.String.bal);

                    if (!Utils.IsLauncherApp() || (Utils.IsLauncherApp() && pushAppId == Utils.SetAppId()))
                    {
                        var currentpage = NavStack.GetNavigationStackTop() as ChatPage;
                        // The dialog appears when no ChatPage is on top and the app is in the
                        // foreground, or when the open ChatPage belongs to another participant. It
                        // does not appear when the open chat is with the sender. NewTask is needed
                        // because the activity is started from the application context, not from
                        // an Activity.
                        if (currentpage == null && !IsAppIsInBackground(Android.App.Application.Context))
                        {
                            // display notification dialog
                            var intent = new Intent(Android.App.Application.Context, typeof(MyDialog));
                            intent.PutExtra("notificationMessage", notificationMessageText);
                            intent.PutExtra("possitiveButton", Android.App.Application.Context.Resources.GetString(Resource.String.cool));
                            intent.PutExtra("isInit", false);
                            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop | ActivityFlags.NewTask);
                            Android.App.Application.Context.StartActivity(intent);
                        }
                        else if (currentpage != null && (currentpage.BindingContext as ChatPageModel).ChatParticipantId != chatMessage.FromPId)
                        {
                            var intent = new Intent(Android.App.Application.Context, typeof(MyDialog));
                            intent.PutExtra("notificationMessage", notificationMessageText);
                            intent.PutExtra("possitiveButton", Android.App.Application.Context.Resources.GetString(Resource.String.cool));
                            intent.PutExtra("isInit", false);
                            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop | ActivityFlags.NewTask);
                            Android.App.Application.Context.StartActivity(intent);
                        }
                    }
                    MessagingCenter.Send(new ChatStartMessage(), "UnreadMessageCounter");
                }
                else
                {
                    string oldDb, prevdb;
                    // The file name is built from DBVersion and the message's app id; an app id
                    // with invalid file name characters or path parts is rejected, so the name
                    // stays a bare file name.
                    oldDb = string.Format("EventApp_{0}_{1}.sqlite", DBFactory.DBVersion, pushAppId);
                    if (pushAppId.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || System.IO.Path.GetFileName(oldDb) != oldDb)
                    {
                        return;
                    }
                    // The current client is disposed and DBFactory.db_file is swapped, so
                    // getInstance opens the other app's file. The finally block disposes it again
                    // and restores the previous file, even on the early return. This branch
                    // neither updates LastKey nor notifies the user.
                    ChatSQLClient.DisposeSQLClient(false);
                    prevdb = DBFactory.db_file;
                    DBFactory.db_file = oldDb;
                    try
                    {
                    if (ChatSQLClient.getInstance().MessageExistsInChat(m.Key))
                    {
                        ChatSQLClient.DisposeSQLClient(false);
                        DBFactory.db_file = prevdb;
                        return;
                    }

                    ChatSQLClient.getInstance().SaveMessage(chatMessage);

                    if (!ChatSQLClient.getInstance().ParticipantExistsInChat(chatMessage.FromPId))
                    {
                        ChatSQLClient.getInstance().SaveChatParticipant(new ChatParticipant
                        {
                            Id = chatMessage.FromPId,
                            LastMessageReceived = chatMessage.Timestamp.ToLocalTime(),
                            LastMessageRead = new DateTime(1999, 1, 1),
                        });
                        var navstack = NavStack.GetNavigationStackTop();
                        var currentpage = navstack as ChatMainPage;
                        if (currentpage != null)
                        {
                            MessagingCenter.Send(new ChatParticipant() { Id = chatMessage.FromPId }, "ChatParticipant");
                        }
                    }
                    else
                    {
                        ChatSQLClient.getInstance().ChangeLastMessageReceived(chatMessage.FromPId, chatMessage.Timestamp.ToLocalTime());
                    }
                    }
                    finally
                    {
                    ChatSQLClient.DisposeSQLClient(false);
                    DBFactory.db_file = prevdb;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads activity feed items through the facade for the current launcher app id. On any
        /// exception, including a facade that was never created, it returns null and gives
        /// startAtKey back as newestMessageId, so the caller's position stays where it was.
        /// </summary>
        public static List<Models.ActivityFeedModel> ReceiveFeeds(int take, string startAtKey, int eventId, out string newestMessageId)
        {
            try
            {
                return chatFacade.ReadObject(LauncherPreferences.getInstance().GetCurrentAppId(), take, startAtKey, eventId, out newestMessageId);
            }
            catch (Exception)
            {
                newestMessageId = startAtKey;
                return null;
            }
        }

        public string getAuthToken()
        {
            return _authToken;
        }

        public string getLastKey()
        {
            return LastKey;
        }

        public bool getIsChatInitializing()
        {
            return IsChatInitializing;
        }

        public bool getIsChatInitialized()
        {
            return IsChatInitialized;
        }

        /// <summary>
        /// Clears IsChatInitialized unless a run is in progress, which forces a fresh
        /// initialization. Wait only covers the outer task, which ends once InitializeChat hands
        /// back its task, not when initialization completes. Sticky asks the system to restart the
        /// service after it is killed.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (!IsChatInitializing)
                IsChatInitialized = false;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return InitializeChat();
            }).Wait();
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Resets both flags, disposes the facade's incoming subscription, detaches the handler and
        /// drops the facade, so the next initialization starts from scratch.
        /// </summary>
        public override void OnDestroy()
        {
            IsChatInitialized = false;
            IsChatInitializing = false;
            if (chatFacade != null)
            {
                if (chatFacade.IncUnsubscriber != null)
                    chatFacade.IncUnsubscriber.Dispose();
                chatFacade.NewMessage -= NewMessageHandler;
            }
            chatFacade = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Returns false only when this package is found in the foreground. On SDK levels above
        /// KitkatWatch, that means a running process of foreground importance whose package list
        /// contains this package; on older levels, it means the top activity of the most recent
        /// task belongs to this package.
        /// </summary>
        private static bool IsAppIsInBackground(Context context)
        {
            bool isInBackground = true;
            ActivityManager am = (ActivityManager)context.GetSystemService(Context.ActivityService);
            if (Build.VERSION.SdkInt > BuildVersionCodes.KitkatWatch)
            {
                IList<ActivityManager.RunningAppProcessInfo> runningProcesses = am.RunningAppProcesses;
                foreach (ActivityManager.RunningAppProcessInfo processInfo in runningProcesses)
                {
                    if (processInfo.Importance == Android.App.Importance.Foreground)
                    {
                        foreach (string activeProcess in processInfo.PkgList)
                        {
                            if (activeProcess.Equals(context.PackageName))
                            {
                                isInBackground = false;
                            }
                        }
                    }
                }
            }
            else
            {
                IList<ActivityManager.RunningTaskInfo> taskInfo = am.GetRunningTasks(1);
                ComponentName componentInfo = taskInfo[0].TopActivity;
                if (componentInfo.PackageName.Equals(context.PackageName))
                {
                    isInBackground = false;
                }
            }

            return isInBackground;
        }

        /// <summary>
        /// Unwrap makes Wait block until the whole InitializeChat run finishes; any exception from
        /// it is swallowed.
        /// </summary>
        protected override void OnHandleWork(Intent p0)
        {
            if (!IsChatInitializing)
                IsChatInitialized = false;
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    return InitializeChat();
                }).Unwrap().Wait();
            }
            catch (Exception)
            {
            }
        }

        public static void enqueueWork(Context context, Intent work)
        {
            // JobIntentService expects one fixed job id for each service class, so every enqueue
            // for this class uses 100.
            EnqueueWork(context, Java.Lang.Class.FromType(typeof(ChatHelperDroid)), 100, work);
        }

        /// <summary>
        /// Does nothing before a facade exists; otherwise it passes the stored LastKey of the
        /// current app to GetNewToken.
        /// </summary>
        public static async System.Threading.Tasks.Task GetNewFirebaseTokenIfExpired()
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            if (chatFacade != null)
            {
                string lastKey = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "LastKey"));
                await chatFacade.GetNewToken(lastKey);
            }
        }

        public bool getIsComeFromAPNPush()
        {
            return IsAPNPush;
        }

        /// <summary>
        /// Completes at once without doing any work.
        /// </summary>
        public System.Threading.Tasks.Task RefreshChat()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void setIsComeFromAPNPush(bool isComeFromAPNPush)
        {
            IsAPNPush = isComeFromAPNPush;
        }

        public void setIsInitApproved(bool approved)
        {
            isInitApproved = approved;
        }

        public async System.Threading.Tasks.Task RefreshFirebaseToken()
        {
            await GetNewFirebaseTokenIfExpired();
        }

        public string getClientGuid()
        {
            return chatFacade.ClientGuid;
        }
    }
}
