/*
 * Moves one event's user state between the local database, reached only through
 * SQLClient.getInstance(), and the EventUserStateActivityExtension model. GetEventUserStateFromDB
 * reads programs, evaluation answers, program question answers, dialogues, surveys, favourite
 * participants and notes, and puts them into one snapshot, using a private reader for each kind of
 * data. SyncStateToDB goes the other way: it always writes the state store record first, then
 * rewrites the local rows from the response only when IsUpdated is set. Most sections of the sync
 * first reset the local flags and then apply the incoming values. The read side relies on the "not
 * given" values that the sync writes (rank 0, scale -1, "Answered").
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.Models;
using EventApp.Core.Model;
using UserStateManagement.Standard.Model;

namespace EventApp.Core.HelperClasses.UserStateAPI
{
    /// <summary>
    /// Holds no fields, and all of its members are static, so the database behind SQLClient is the
    /// only state that calls share.
    /// </summary>
    public class StateManagerHelper
    {
        /// <summary>
        /// Builds the complete user state snapshot for one event. Id falls back to an empty string
        /// when no store row exists or its StateGuid is blank. The collections are never null,
        /// because each reader starts from a new list.
        /// </summary>
        public static async Task<EventUserStateActivityExtension> GetEventUserStateFromDB(int eventId)
        {
            // The store row can be null, for example before any sync has written one; the Id
            // expression below allows for that.
            var userStateStore = await SQLClient.getInstance().getUserStateStore(eventId);

            // The awaits in this initializer run one after another, in the order they are written,
            // before the object is returned.
            return new EventUserStateActivityExtension
            {
                Id = userStateStore != null && !string.IsNullOrWhiteSpace(userStateStore.StateGuid) ? userStateStore.StateGuid : string.Empty,
                MyPrograms = await GetMyProgramsFromStorage(eventId),
                RespondedEvaluations = await GetAnsweredEvaluationsFromStorage(eventId),
                ProgramQuestionResponses = await GetAnsweredProgramQuestionsFromStorage(eventId),
                DialogueResponses = await GetAnsweredDialoguesFromStorage(eventId),
                SurveyResponses = await GetAnsweredSurveysFromStorage(eventId),
                FavouriteParticipants = await GetMyFavouriteParticipantFromStorage(eventId),
                ParticipantNotes = await GetParticipantNotesFromStorage(eventId)
            };
        }

        /// <summary>
        /// Turns the program list from GetMyProgramList into MyProgram entries that keep only the
        /// Id. For example, programs 5 and 9 give [MyProgram(5), MyProgram(9)]. A null or empty
        /// list gives an empty result.
        /// </summary>
        private static async Task<List<MyProgram>> GetMyProgramsFromStorage(int eventId)
        {
            List<MyProgram> myProgramList = new List<MyProgram>();
            List<Programs> loadMyProgramList = SQLClient.getInstance().GetMyProgramList(eventId);

            if (loadMyProgramList != null && loadMyProgramList.Any())
            {
                foreach (var myProgId in loadMyProgramList)
                {
                    myProgramList.Add(new MyProgram(myProgId.Id));
                }
            }
            return myProgramList;
        }

        /// <summary>
        /// Flattens every program's evaluation answers into one list. EQID becomes Id, and the
        /// program and answer are copied over. A program whose answer list is null or empty adds
        /// nothing.
        /// </summary>
        private static async Task<List<RespondedEvaluation>> GetAnsweredEvaluationsFromStorage(int eventId)
        {
            List<RespondedEvaluation> respondedEvaluationList = new List<RespondedEvaluation>();

            List<Programs> programsList = SQLClient.getInstance().GetProgramList(eventId);

            foreach (var programItem in programsList)
            {
                List<EvaluationQuestionAnswer> allEvaluationAnswersList = SQLClient.getInstance().GetListAllEvaluationAnswers(programItem.Id);

                if (allEvaluationAnswersList != null && allEvaluationAnswersList.Any())
                {
                    foreach (var evaluationAnswer in allEvaluationAnswersList)
                    {
                        RespondedEvaluation respondedEvaluation = new RespondedEvaluation()
                        {
                            Id = evaluationAnswer.EQID,
                            ProgramId = evaluationAnswer.ProgramItemID,
                            Answer = evaluationAnswer.Answer
                        };

                        respondedEvaluationList.Add(respondedEvaluation);
                    }
                }
            }

            return respondedEvaluationList;
        }

        /// <summary>
        /// Converts the stored Core.Model responses of every program in the event into the
        /// UserStateManagement model, one output entry for each stored row.
        /// </summary>
        private static async Task<List<UserStateManagement.Standard.Model.ProgramQuestionResponse>> GetAnsweredProgramQuestionsFromStorage(int eventId)
        {
            List<Core.Model.ProgramQuestionResponse> allProgramResponseList = new List<Core.Model.ProgramQuestionResponse>();

            List<Programs> programsList = SQLClient.getInstance().GetProgramList(eventId);

            List<UserStateManagement.Standard.Model.ProgramQuestionResponse> programQuestionResponseList = new List<UserStateManagement.Standard.Model.ProgramQuestionResponse>();

            foreach (var programItem in programsList)
            {
                List<Core.Model.ProgramQuestionResponse> allProgramQuestionResponsesList = SQLClient.getInstance().GetAllProgramQuestionResponses(programItem.Id);

                if (allProgramQuestionResponsesList != null && allProgramQuestionResponsesList.Any())
                {
                    foreach (var programQuestionResponseItem in allProgramQuestionResponsesList)
                    {
                        // A row with a single nonzero OptionId has its OptionIds replaced by a
                        // one-element list, so OptionId 7 goes out as OptionIds [7]. With OptionId
                        // 0, the stored OptionIds value passes through unchanged. This changes the
                        // loaded object itself.
                        if (programQuestionResponseItem.OptionId != 0)
                        {
                            programQuestionResponseItem.OptionIds = new List<int>();
                            programQuestionResponseItem.OptionIds.Add(programQuestionResponseItem.OptionId);
                        }

                        allProgramResponseList.Add(programQuestionResponseItem);

                        // The target model names the key lowercase id. All other fields are copied
                        // by the same name.
                        programQuestionResponseList.Add(new UserStateManagement.Standard.Model.ProgramQuestionResponse()
                        {
                            id = programQuestionResponseItem.Id,
                            OptionId = programQuestionResponseItem.OptionId,
                            OptionIds = programQuestionResponseItem.OptionIds,
                            ProgramId = programQuestionResponseItem.ProgramId,
                            ProgramQuestionId = programQuestionResponseItem.ProgramQuestionId,
                            Text = programQuestionResponseItem.Text,
                        });
                    }
                }
            }
            return programQuestionResponseList;
        }

        /// <summary>
        /// Collects responses for dialogues that stand alone (not part of a questionnaire). Each
        /// response carries the selected option ids, any free text, and the ranking or scaling
        /// values read from the notification options.
        /// </summary>
        private static async Task<List<UserStateManagement.Standard.Model.DialogueResponse>> GetAnsweredDialoguesFromStorage(int eventId)
        {
            List<UserStateManagement.Standard.Model.DialogueResponse> dialogueResponseList = new List<UserStateManagement.Standard.Model.DialogueResponse>();

            List<Dialogue> dialogueList = SQLClient.getInstance().GetDialogues(eventId);

            foreach (var dialogueItem in dialogueList)
            {
                // Options are loaded for every dialogue, including ones that the filter below then
                // skips.
                List<NotificationOptions> notificationOptions = SQLClient.getInstance().GetNotificationOptionsItem(dialogueItem.NotificationId, eventId);

                // A dialogue counts only if it has a non-empty TextAnswer, has
                // ParentQuestionnaireId 0 and is not of type "Questionnaire". Unanswered dialogues
                // and questionnaire parts are left out here.
                if (!string.IsNullOrEmpty(dialogueItem.TextAnswer) &&
                    dialogueItem.ParentQuestionnaireId == 0 &&
                    dialogueItem.NotificationType != "Questionnaire")
                {
                    // Text is sent only for the two text types. For other types TextAnswer holds a
                    // marker such as the "Answered" written by SyncStateToDB, and it goes out as
                    // an empty string.
                    string textAnswer = "";

                    UserStateManagement.Standard.Model.DialogueResponse dialogueResponse = new UserStateManagement.Standard.Model.DialogueResponse();

                    dialogueResponse.RankingDialougeResponses = new List<RankingDialougeResponse>();
                    dialogueResponse.ScalingDialougeResponses = new List<ScalingDialougeResponse>();

                    // These sentinels match what SyncStateToDB writes: IsSelected 1 means chosen,
                    // rank 0 means no rank given, and scale value -1 means no value given.
                    List<int> optionIds = notificationOptions.Where(x => x.IsSelected == 1).Select(x => x.NotificationItemId).ToList();
                    var rankingNotificationOptions = notificationOptions.Where(x => x.NotificationItemGivenRank != 0).ToList();
                    var scalingNotificationOptions = notificationOptions.Where(x => x.GivenScaleValue != -1).ToList();


                    if (dialogueItem.NotificationType == "TextAction" || dialogueItem.NotificationType == "TextMultipleAnswersOption")
                    {
                        textAnswer = dialogueItem.TextAnswer;
                    }

                    // Ranking wins over scaling. If any option has a nonzero rank, no scaling
                    // values are gathered, so an item with rank 2 and scale 5 sends only its rank.
                    if (rankingNotificationOptions != null && rankingNotificationOptions.Any())
                    {
                        foreach (var notificationOption in rankingNotificationOptions)
                        {
                            var ranking = new RankingDialougeResponse()
                            {
                                NotificationItemId = notificationOption.NotificationItemId,
                                NotificationItemRank = notificationOption.NotificationItemGivenRank
                            };
                            dialogueResponse.RankingDialougeResponses.Add(ranking);
                        }
                    }
                    else if (scalingNotificationOptions != null && scalingNotificationOptions.Any())
                    {
                        foreach (var notificationOption in scalingNotificationOptions)
                        {
                            var scaling = new ScalingDialougeResponse()
                            {
                                NotificationItemId = notificationOption.NotificationItemId,
                                NotificationItemValue = notificationOption.GivenScaleValue
                            };
                            dialogueResponse.ScalingDialougeResponses.Add(scaling);
                        }
                    }

                    // The response sent out is a new object that reuses the two lists built above.
                    // Its Id is the dialogue's NotificationId.
                    dialogueResponseList.Add(new UserStateManagement.Standard.Model.DialogueResponse()
                    {
                        Id = dialogueItem.NotificationId,
                        OptionIds = optionIds,
                        Text = textAnswer,
                        RankingDialougeResponses = dialogueResponse.RankingDialougeResponses,
                        ScalingDialougeResponses = dialogueResponse.ScalingDialougeResponses
                    });
                }
            }

            return dialogueResponseList;
        }

        /// <summary>
        /// Builds one SurveyResponse for each answered survey, holding a DialogueResponse for each
        /// of its sub-notifications.
        /// </summary>
        private static async Task<List<UserStateManagement.Standard.Model.SurveyResponse>> GetAnsweredSurveysFromStorage(int eventId)
        {
            List<UserStateManagement.Standard.Model.SurveyResponse> surveyResponseList = new List<UserStateManagement.Standard.Model.SurveyResponse>();

            List<Dialogue> surveyList = SQLClient.getInstance().GetSurveyItems(eventId);

            foreach (var surveyItem in surveyList)
            {
                List<Dialogue> subDialogueList = SQLClient.getInstance().GetSubNotificationsForSurvey(surveyItem.NotificationId);

                // A survey is included only if its own TextAnswer is non-empty and it has at least
                // one sub-notification. An answered survey with no sub items is skipped.
                if (!string.IsNullOrEmpty(surveyItem.TextAnswer) && subDialogueList != null && subDialogueList.Any())
                {
                    List<UserStateManagement.Standard.Model.DialogueResponse> dialogueResponseList = new List<UserStateManagement.Standard.Model.DialogueResponse>();

                    // Every sub item is converted, including ones with no TextAnswer, using the
                    // same option rules as GetAnsweredDialoguesFromStorage.
                    foreach (var subDialogueItem in subDialogueList)
                    {
                        List<NotificationOptions> notificationOptions = SQLClient.getInstance().GetNotificationOptionsItem(subDialogueItem.NotificationId, eventId);

                        string textAnswer = "";

                        UserStateManagement.Standard.Model.DialogueResponse dialogueResponse = new UserStateManagement.Standard.Model.DialogueResponse();

                        dialogueResponse.RankingDialougeResponses = new List<RankingDialougeResponse>();
                        dialogueResponse.ScalingDialougeResponses = new List<ScalingDialougeResponse>();

                        // Options marked IsSelected 1 become OptionIds; a nonzero rank or a scale
                        // value other than -1 counts as given.
                        List<int> optionIds = notificationOptions.Where(x => x.IsSelected == 1).Select(x => x.NotificationItemId).ToList();
                        var rankingNotificationOptions = notificationOptions.Where(x => x.NotificationItemGivenRank != 0).ToList();
                        var scalingNotificationOptions = notificationOptions.Where(x => x.GivenScaleValue != -1).ToList();


                        if (subDialogueItem.NotificationType == "TextAction" || subDialogueItem.NotificationType == "TextMultipleAnswersOption")
                        {
                            textAnswer = subDialogueItem.TextAnswer;
                        }

                        // Rankings again take precedence. Scaling values are read only when no
                        // option has a rank.
                        if (rankingNotificationOptions != null && rankingNotificationOptions.Any())
                        {
                            foreach (var notificationOption in rankingNotificationOptions)
                            {
                                var ranking = new RankingDialougeResponse()
                                {
                                    NotificationItemId = notificationOption.NotificationItemId,
                                    NotificationItemRank = notificationOption.NotificationItemGivenRank
                                };
                                dialogueResponse.RankingDialougeResponses.Add(ranking);
                            }
                        }
                        else if (scalingNotificationOptions != null && scalingNotificationOptions.Any())
                        {
                            foreach (var notificationOption in scalingNotificationOptions)
                            {
                                var scaling = new ScalingDialougeResponse()
                                {
                                    NotificationItemId = notificationOption.NotificationItemId,
                                    NotificationItemValue = notificationOption.GivenScaleValue
                                };
                                dialogueResponse.ScalingDialougeResponses.Add(scaling);
                            }
                        }

                        dialogueResponseList.Add(new UserStateManagement.Standard.Model.DialogueResponse()
                        {
                            Id = subDialogueItem.NotificationId,
                            OptionIds = optionIds,
                            Text = textAnswer,
                            RankingDialougeResponses = dialogueResponse.RankingDialougeResponses,
                            ScalingDialougeResponses = dialogueResponse.ScalingDialougeResponses
                        });
                    }

                    // The survey's NotificationId identifies the response, and the sub answers go
                    // under QuestionnaireResponse.
                    surveyResponseList.Add(new UserStateManagement.Standard.Model.SurveyResponse()
                    {
                        Id = surveyItem.NotificationId,
                        QuestionnaireResponse = dialogueResponseList
                    });
                }
            }

            return surveyResponseList;
        }

        /// <summary>
        /// Gathers participant notes, one for each participant with a non-empty Note. A note made
        /// only of whitespace is still included, because the check is IsNullOrEmpty.
        /// </summary>
        public static async Task<List<ParticipantNote>> GetParticipantNotesFromStorage(int eventId)
        {
            List<UserStateManagement.Standard.Model.ParticipantNote> participantNoteList = new List<UserStateManagement.Standard.Model.ParticipantNote>();

            List<Participants> loadAllParticipants = SQLClient.getInstance().GetParticipants(eventId, false);

            if (loadAllParticipants != null && loadAllParticipants.Any())
            {
                foreach (var participantNote in loadAllParticipants)
                {
                    if (participantNote.Note != null && !string.IsNullOrEmpty(participantNote.Note))
                    {
                        participantNoteList.Add(new ParticipantNote(participantNote.ParticipantId, participantNote.Note));
                    }
                }
            }
            return participantNoteList;
        }

        /// <summary>
        /// Every participant that GetParticipants returns for the true argument becomes a
        /// FavouriteParticipant. IsFavorite is not checked here, so the selection depends on that
        /// query.
        /// </summary>
        private static async Task<List<FavouriteParticipant>> GetMyFavouriteParticipantFromStorage(int eventId)
        {
            List<FavouriteParticipant> favuriteParticipantList = new List<FavouriteParticipant>();

            List<Participants> loadAllParticipants = SQLClient.getInstance().GetParticipants(eventId, true);

            if (loadAllParticipants != null && loadAllParticipants.Any())
            {
                foreach (var participant in loadAllParticipants)
                {
                    favuriteParticipantList.Add(new FavouriteParticipant(participant.ParticipantId));
                }
            }
            return favuriteParticipantList;
        }

        /// <summary>
        /// Writes a server state response into the local database. The store row is always saved.
        /// The content sections run only when IsUpdated is true, in this order: programs,
        /// evaluations, program questions, dialogues, surveys, participants.
        /// </summary>
        public static async Task SyncStateToDB(EventUserStateResponse eventUserStateResponse, int eventId)
        {
            EventUserStateActivityExtension eventUserState = eventUserStateResponse.EventUserStateObject;

            // StateGuid, LastModified and the polling interval are refreshed on every call, even
            // when the content itself has not changed.
            EventApp.Core.Model.UserStateStore store = new EventApp.Core.Model.UserStateStore
            {
                eventid = eventId,
                LastModified = eventUserState.LastModified,
                StateGuid = eventUserState.Id,
                StatePollingIntervalInSeconds = eventUserStateResponse.PollingTime
            };

            SQLClient.getInstance().SetUserStateStore(store);

            // When IsUpdated is false, none of the user data is touched, and the local content
            // stays as it was.
            if (eventUserStateResponse.IsUpdated)
            {
                /* Sync My Programs */

                List<Programs> programsList = SQLClient.getInstance().GetProgramList(eventId);

                if (programsList != null && programsList.Any())
                {
                    // Every program is cleared and saved first, so a program missing from the
                    // incoming MyPrograms list ends up not marked as one of My Programs.
                    foreach (var programItem in programsList)
                    {
                        programItem.MyProgram = 0;
                        SQLClient.getInstance().SaveProgram(programItem);
                    }

                    if (eventUserState.MyPrograms != null && eventUserState.MyPrograms.Any())
                    {
                        foreach (var myProgId in eventUserState.MyPrograms)
                        {
                            // An incoming id with no matching local program is ignored.
                            var programItem = programsList.FirstOrDefault(x => x.Id == myProgId.Id);

                            if (programItem != null)
                            {
                                programItem.MyProgram = 1;
                                // The flag is saved through IsMyProgram with value 1 and the
                                // program's own eventId, not through SaveProgram.
                                SQLClient.getInstance().IsMyProgram(programItem.Id, 1, programItem.eventId);
                            }
                        }
                    }
                }

                /* Sync Responded Evaluations */
                if (eventUserState.RespondedEvaluations != null && eventUserState.RespondedEvaluations.Any())
                {
                    // Incoming answers are saved one at a time. Unlike programs, there is no reset
                    // step, so local answers missing from the response are not removed here.
                    List<EvaluationQuestionAnswer> allEvaluationAnswersList = new List<EvaluationQuestionAnswer>();

                    foreach (var evalAnswer in eventUserState.RespondedEvaluations)
                    {
                        EvaluationQuestionAnswer evalQuestionAnswer = new EvaluationQuestionAnswer
                        {
                            EQID = evalAnswer.Id,
                            Answer = evalAnswer.Answer,
                            ProgramItemID = evalAnswer.ProgramId
                        };

                        allEvaluationAnswersList.Add(evalQuestionAnswer);
                        SQLClient.getInstance().SaveEvaluationAnswer(evalQuestionAnswer);
                    }

                    // Distinct marks each program once. For example, answers for programs 4, 4 and
                    // 7 set IsEvaluated on 4 and 7.
                    foreach (var respondedProgramId in eventUserState.RespondedEvaluations.Select(x => x.ProgramId).Distinct())
                    {
                        var program = SQLClient.getInstance().GetItemFromProgramList(respondedProgramId);

                        if (program != null)
                        {
                            program.IsEvaluated = true;
                            SQLClient.getInstance().SaveProgram(program);
                        }
                    }
                }


                /* Sync Program Question Responses */
                if (eventUserState.ProgramQuestionResponses != null && eventUserState.ProgramQuestionResponses.Any())
                {
                    var programQuestionResponseList = eventUserState.ProgramQuestionResponses;

                    foreach (var programQuestionResponseItem in programQuestionResponseList)
                    {
                        EventApp.Core.Model.ProgramQuestionResponse programQuestionResponse = new EventApp.Core.Model.ProgramQuestionResponse()
                        {
                            Id = programQuestionResponseItem.id,
                            OptionId = programQuestionResponseItem.OptionId,
                            OptionIds = programQuestionResponseItem.OptionIds,
                            ProgramId = programQuestionResponseItem.ProgramId,
                            ProgramQuestionId = programQuestionResponseItem.ProgramQuestionId,
                            Text = programQuestionResponseItem.Text,
                        };

                        // The single OptionId is taken from the first entry of OptionIds when that
                        // list is present. For example, [7, 9] gives 7 and an empty list gives 0.
                        // A null list keeps the incoming OptionId.
                        programQuestionResponse.OptionId = programQuestionResponse.OptionIds != null ? programQuestionResponse.OptionIds.FirstOrDefault() : programQuestionResponse.OptionId;

                        SQLClient.getInstance().SaveProgramQuestionResponse(programQuestionResponse);
                    }
                }

                /* Sync Answered Dialogues */
                var dialogueList = SQLClient.getInstance().GetDialogues(eventId);

                if (eventUserState.DialogueResponses != null && eventUserState.DialogueResponses.Any())
                {
                    var dialoguesToSync = eventUserState.DialogueResponses;

                    foreach (var dialogueItem in dialoguesToSync)
                    {
                        var dialogueFromDB = SQLClient.getInstance().GetItemFromDialogues(dialogueItem.Id);

                        // The local options for the dialogue are the template. The incoming
                        // response only changes their selection, rank and scale fields.
                        List<NotificationOptions> notificationOptions = SQLClient.getInstance().GetNotificationOptionsItem(dialogueItem.Id, eventId).ToList();

                        // A dialogue with no stored options skips the option rewrite, but its
                        // dialogue row is still updated below.
                        if (notificationOptions != null && notificationOptions.Any())
                        {
                            // All option rows are deleted first and then saved again from the
                            // loaded list. Between these two steps, the options exist only in
                            // memory.
                            SQLClient.getInstance().DeleteNotificationOptions(dialogueItem.Id);

                            foreach (var notificationOptionItem in notificationOptions)
                            {
                                // A null incoming collection leaves that field as stored. A
                                // present one rewrites every option: with OptionIds [3] and
                                // options 3 and 4, option 3 gets IsSelected 1 and option 4 gets 0.
                                if (dialogueItem.OptionIds != null)
                                {
                                    bool hasNotificationItemId = dialogueItem.OptionIds.Contains(notificationOptionItem.NotificationItemId);
                                    notificationOptionItem.IsSelected = hasNotificationItemId ? 1 : 0;
                                }

                                if (dialogueItem.RankingDialougeResponses != null)
                                {
                                    var rankingDialougeResponse = dialogueItem.RankingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.NotificationItemId);
                                    // Options with no incoming rank get 0, and further down
                                    // options with no incoming scale get -1. These are the "not
                                    // given" values that the read side filters out.
                                    notificationOptionItem.NotificationItemGivenRank = rankingDialougeResponse != null ? rankingDialougeResponse.NotificationItemRank : 0;
                                }

                                if (dialogueItem.ScalingDialougeResponses != null)
                                {
                                    var scalingDialougeResponse = dialogueItem.ScalingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.NotificationItemId);
                                    notificationOptionItem.GivenScaleValue = scalingDialougeResponse != null ? scalingDialougeResponse.NotificationItemValue : -1;
                                }

                                SQLClient.getInstance().SaveNotificationOption(notificationOptionItem);
                            }
                        }

                        if (dialogueFromDB != null)
                        {
                            // The dialogue row is deleted and then saved again with isRead set and
                            // the new TextAnswer, which replaces the stored row.
                            SQLClient.getInstance().deleteDialogue(dialogueItem.Id);
                            dialogueFromDB.isRead = true;
                            // Text types keep the incoming text, and null becomes empty. Other
                            // types get "Answered", so their non-empty TextAnswer lets
                            // GetAnsweredDialoguesFromStorage report them later.
                            if (dialogueFromDB.NotificationType == "TextAction" || dialogueFromDB.NotificationType == "TextMultipleAnswersOption")
                            {
                                dialogueFromDB.TextAnswer = dialogueItem.Text != null ? dialogueItem.Text : string.Empty;
                            }
                            else
                            {
                                dialogueFromDB.TextAnswer = "Answered";
                            }

                            SQLClient.getInstance().SaveDialogue(dialogueFromDB);
                        }
                    }
                }

                /* Sync Answered Surveys */
                if (eventUserState.SurveyResponses != null && eventUserState.SurveyResponses.Any())
                {
                    // Each questionnaire item inside a survey is applied with the same option and
                    // dialogue rules as standalone dialogues.
                    foreach (var survey in eventUserState.SurveyResponses)
                    {
                        var surveyId = survey.Id;

                        foreach (var questionnaireItem in survey.QuestionnaireResponse)
                        {
                            // The item is looked up by its own Id, not the survey's, because each
                            // sub-notification has its own dialogue row and options.
                            var dialogueFromDB = SQLClient.getInstance().GetItemFromDialogues(questionnaireItem.Id);

                            List<NotificationOptions> notificationOptions = SQLClient.getInstance().GetNotificationOptionsItem(questionnaireItem.Id, eventId).ToList();

                            if (notificationOptions != null && notificationOptions.Any())
                            {
                                SQLClient.getInstance().DeleteNotificationOptions(questionnaireItem.Id);

                                foreach (var notificationOptionItem in notificationOptions)
                                {
                                    if (questionnaireItem.OptionIds != null)
                                    {
                                        bool hasNotificationItemId = questionnaireItem.OptionIds.Contains(notificationOptionItem.NotificationItemId);
                                        notificationOptionItem.IsSelected = hasNotificationItemId ? 1 : 0;
                                    }

                                    if (questionnaireItem.RankingDialougeResponses != null)
                                    {
                                        var rankingDialougeResponse = questionnaireItem.RankingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.NotificationItemId);
                                        notificationOptionItem.NotificationItemGivenRank = rankingDialougeResponse != null ? rankingDialougeResponse.NotificationItemRank : 0;
                                    }

                                    if (questionnaireItem.ScalingDialougeResponses != null)
                                    {
                                        var scalingDialougeResponse = questionnaireItem.ScalingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.NotificationItemId);
                                        notificationOptionItem.GivenScaleValue = scalingDialougeResponse != null ? scalingDialougeResponse.NotificationItemValue : -1;
                                    }

                                    SQLClient.getInstance().SaveNotificationOption(notificationOptionItem);
                                }
                            }

                            if (dialogueFromDB != null)
                            {
                                // As with standalone dialogues, the row is replaced by deleting it
                                // and saving it again.
                                SQLClient.getInstance().deleteDialogue(questionnaireItem.Id);

                                dialogueFromDB.isRead = true;
                                if (dialogueFromDB.NotificationType == "TextAction" || dialogueFromDB.NotificationType == "TextMultipleAnswersOption")
                                {
                                    dialogueFromDB.TextAnswer = questionnaireItem.Text != null ? questionnaireItem.Text : string.Empty;
                                }
                                else
                                {
                                    dialogueFromDB.TextAnswer = "Answered";
                                }

                                SQLClient.getInstance().SaveDialogue(dialogueFromDB);
                            }
                        }

                        // After its items, IsTextAnswerNotification is given "Answered" for the
                        // survey id, and updateIsRead is called for it.
                        SQLClient.getInstance().IsTextAnswerNotification(surveyId, "Answered");
                        SQLClient.getInstance().updateIsRead(surveyId);
                    }
                }

                /* Sync My Noted and Favourite Participants */
                var participants = SQLClient.getInstance().GetParticipants(eventId, false);

                // The participant section runs only when the event has local participants. With
                // none, the incoming favourites and notes are dropped.
                if (participants != null && participants.Any())
                {

                    // Every participant first loses favourite status and note, so anyone missing
                    // from the incoming lists ends up cleared.
                    foreach (var p in participants)
                    {
                        p.IsFavorite = false;
                        p.Note = string.Empty;
                        SQLClient.getInstance().InsertOrReplaceParticipants(p);
                    }

                    if (eventUserState.FavouriteParticipants != null && eventUserState.FavouriteParticipants.Any())
                    {
                        foreach (var participant in eventUserState.FavouriteParticipants)
                        {
                            // Unknown participant ids are ignored, and only the first local match
                            // is updated.
                            var participantFromDB = participants.Where(x => x.ParticipantId == participant.Id).FirstOrDefault();

                            if (participantFromDB != null)
                            {
                                participantFromDB.IsFavorite = true;
                                SQLClient.getInstance().InsertOrReplaceParticipants(participantFromDB);
                            }
                        }
                    }

                    // Notes are applied after favourites on the same in-memory objects. A
                    // participant who is both favourite and noted is saved twice, and the second
                    // save keeps IsFavorite true alongside the new note.
                    if (eventUserState.ParticipantNotes != null && eventUserState.ParticipantNotes.Any())
                    {
                        foreach (var participantNoteItem in eventUserState.ParticipantNotes)
                        {
                            var participantFromDB = participants.Where(x => x.ParticipantId == participantNoteItem.Id).FirstOrDefault();

                            if (participantFromDB != null)
                            {
                                participantFromDB.Note = participantNoteItem.Note;
                                SQLClient.getInstance().InsertOrReplaceParticipants(participantFromDB);
                            }
                        }
                    }
                }
            }
        }
    }
}
