/*
 * Turns an activity feed post and its like and comment records into display text, counts, colours,
 * icons and view models. The count and list builders resolve each record's author through
 * IChatSQLClient and skip records whose author is not found in the local store. When a post or
 * record belongs to the current user, matched by participantId against ParticipantInfo, that
 * user's name, image and initials come from ParticipantInfo rather than the store. All wording
 * comes from ITranslationManager keys, and relative timestamps come from GetTimeSinceLastPost. The
 * class holds no state; services are fetched from DependencyService at each call.
 */
using EventApp.Models;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RenleDex.Forms.Helpers
{
    internal static class FeedHelper
    {
        /// <summary>
        /// Counts "Like" records whose author resolves in the local store, then formats the count.
        /// Likes from authors missing from the store are not counted, which matches the entries
        /// GetLikesVM produces.
        /// </summary>
        public static string GetLikesCount(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            int numberOfLikes = 0;
            List<LikeCommentViewModel> result = new List<LikeCommentViewModel>();

            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    // The store lookup runs for every record, including comments that the type
                    // check below then discards.
                    Participants p = DependencyService.Get<IChatSQLClient>().GetParticipant(comment.participantId);

                    if (comment.CommentType.Equals("Like") && p != null)
                    {
                        numberOfLikes++;
                    }
                }
            }


            // For example, three likes from known authors plus one comment give 3, which is
            // formatted with the plural key.
            return GetLikesCountFormatted(numberOfLikes);
        }
        /// <summary>
        /// Picks the post author's image URL, or the placeholder image when the URL is blank. For
        /// the current user's own post, ParticipantInfo is used and p is not touched.
        /// </summary>
        public static string GetProfileImage(Participants p, ActivityFeedModel feedModel, ParticipantInfo myinfo)
        {
            try
            {
                if (feedModel.ParticipantId == myinfo.participantId)
                {
                    return string.IsNullOrWhiteSpace(myinfo.IconUrl) ? "No_Profile.png" : myinfo.IconUrl;
                }
                else
                {
                    return string.IsNullOrWhiteSpace(p.IconUrl) ? "No_Profile.png" : p.IconUrl;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as p being null for another user's post, yields the
                // placeholder instead of an exception.
                return "No_Profile.png";
            }
        }

        /// <summary>
        /// Joins first and last name with a space. Exceptions, such as a null p for another user's
        /// post, reach the caller.
        /// </summary>
        public static string GetParticipantName(Participants p, ActivityFeedModel feedModel, ParticipantInfo myinfo)
        {
            try
            {
                if (feedModel.ParticipantId == myinfo.participantId)
                {
                    return myinfo.FirstName + " " + myinfo.LastName;
                }
                else
                {
                    return p.FirstName + " " + p.LastName;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns two-letter initials for the post author, or for the current user alone when only
        /// myinfo is supplied.
        /// </summary>
        public static string GetParticipantNameInitials(Participants p, ActivityFeedModel feedModel, ParticipantInfo myinfo)
        {
            try
            {
                // This branch lets callers get their own initials without a post or participant.
                // Any other null argument leads to an exception that is rethrown.
                if (p == null && feedModel == null && myinfo != null)
                {
                    return GetNameInitials(myinfo.FirstName, myinfo.LastName);
                }
                if (feedModel.ParticipantId == myinfo.participantId)
                {
                    return GetNameInitials(myinfo.FirstName, myinfo.LastName);
                }
                else
                {
                    return GetNameInitials(p.FirstName, p.LastName);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Takes the upper-cased first character of each name part and skips null or empty parts.
        /// For example, ("ana", null) gives "A" and ("ana", "lee") gives "AL".
        /// </summary>
        public static string GetNameInitials(string firstName, string lastName)
        {
            return (string.IsNullOrEmpty(firstName) ? string.Empty : firstName.ToUpper().Substring(0, 1)) + (string.IsNullOrEmpty(lastName) ? string.Empty : lastName.ToUpper().Substring(0, 1));
        }

        /// <summary>
        /// Chooses the singular text key when the count ends in 1, except for 11.
        /// </summary>
        public static string GetLikesCountFormatted(int likesCount)
        {
            // Worked values: 1, 21 and 111 take the singular key "TxtLike"; 0, 11 and 12 take
            // "likescounttxt".
            if (likesCount % 10 == 1 && likesCount != 11)
            {
                return likesCount.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("TxtLike");
            }
            return likesCount.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("likescounttxt");
        }

        /// <summary>
        /// Mirrors GetLikesCount for "Comment" records, with the same requirement that the author
        /// resolves in the store.
        /// </summary>
        public static string GetCommentsCount(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            int numbersOfComments = 0;
            List<LikeCommentViewModel> resultList = new List<LikeCommentViewModel>();

            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    Participants p = DependencyService.Get<IChatSQLClient>().GetParticipant(comment.participantId);

                    if (comment.CommentType.Equals("Comment") && p != null)
                    {
                        numbersOfComments++;
                    }
                }
            }


            return GetCommentsCountFormatted(numbersOfComments);
        }
        /// <summary>
        /// Uses the same rule as GetLikesCountFormatted: counts ending in 1, except 11, take the
        /// singular key.
        /// </summary>
        public static string GetCommentsCountFormatted(int commentsCount)
        {
            if (commentsCount % 10 == 1 && commentsCount != 11)
            {
                return commentsCount.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("CommentsCountSingleText");
            }
            return commentsCount.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("commentscounttxt");
        }

        /// <summary>
        /// Extension method that returns a localized "time ago" string measured against local
        /// DateTime.Now. The caller must pass a local time, as GetCommentVM does with ToLocalTime.
        /// </summary>
        public static string GetTimeSinceLastPost(this DateTime lastPost)
        {
            // A lastPost in the future gives a negative span, which falls through to the "now"
            // text below.
            TimeSpan difference = DateTime.Now - lastPost;

            // Years are whole 365-day blocks, so leap days are ignored. For example, 800 days
            // gives 2 and the plural key; exactly 365 days is not over 365 and reports 52 weeks
            // instead.
            if (difference.Days > 365)
            {
                // The ones-digit rule is the same as for the like count, so 21 years uses
                // "yearagoTxt".
                int year = difference.Days / 365;

                if (year % 10 == 1 && year != 11)
                {
                    return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + year.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("yearagoTxt");
                }
                else
                {
                    return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + year.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("yearsagoTxt");
                }
            }
            else if (difference.Days > 7)
            {
                // Covers 8 to 365 days. For example, 13 days gives 1 week with the singular key
                // and 14 days gives 2 with the plural key.
                int weeks = difference.Days / 7;

                if (weeks > 1)
                {
                    return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + weeks.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("weeksagoTxt");
                }
                else
                {
                    return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + weeks.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("weekagoTxt");
                }
            }
            else
            {
                // Below 8 days, the span is reported in minutes, hours or days, except that
                // anything under one minute shows only "NowTxt".
                if (difference < TimeSpan.FromMinutes(1))
                {
                    return DependencyService.Get<ITranslationManager>().GetText("NowTxt");
                }
                else
                {
                    if (DateTime.Now - lastPost < TimeSpan.FromHours(1))
                    {
                        // Minutes is the minutes component, which equals the total minutes only
                        // because this branch is limited to under an hour.
                        return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + difference.Minutes.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("minutesAgoTxt");
                    }
                    else if (DateTime.Now - lastPost < TimeSpan.FromDays(1))
                    {
                        // Hours is likewise the hours component and is valid here because the span
                        // is under one day.
                        return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + difference.Hours.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("HoursAgoTxt");
                    }
                    else
                    {
                        // Reached for 1 to 7 whole days. Days is a whole count, so 1 day and 23
                        // hours shows 1.
                        return DependencyService.Get<ITranslationManager>().GetText("EmptyStringForAgo") + difference.Days.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("DaysAgoTxt");
                    }
                }
            }
        }


        /// <summary>
        /// Builds a "Title - Company" subtitle and drops the separator when either part is blank. A
        /// null participant or two blank parts give an empty string.
        /// </summary>
        public static string GetTitleAndCompany(Participants p)
        {
            if (p == null)
            {
                return "";
            }

            if (string.IsNullOrWhiteSpace(p.Title) && string.IsNullOrWhiteSpace(p.Company))
            {
                return "";
            }
            else if (string.IsNullOrWhiteSpace(p.Title))
            {
                return p.Company;
            }
            else if (string.IsNullOrWhiteSpace(p.Company))
            {
                return p.Title;
            }
            else
            {
                return p.Title + " - " + p.Company;
            }
        }

        /// <summary>
        /// Same rules as the Participants overload, applied to the current user's ParticipantInfo.
        /// </summary>
        public static string GetTitleAndCompany(ParticipantInfo p)
        {
            if (p == null)
            {
                return "";
            }

            if (string.IsNullOrWhiteSpace(p.Title) && string.IsNullOrWhiteSpace(p.Company))
            {
                return "";
            }
            else if (string.IsNullOrWhiteSpace(p.Title))
            {
                return p.Company;
            }
            else if (string.IsNullOrWhiteSpace(p.Company))
            {
                return p.Title;
            }
            else
            {
                return p.Title + " - " + p.Company;
            }
        }

        /// <summary>
        /// GetLikeColor, GetLikeFont, GetLikesIcon and GetIsLiked share one test: a "Like" record
        /// authored by the current user. They should change together so the colour, font, icon and
        /// state stay in agreement.
        /// </summary>
        public static Color GetLikeColor(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    // The first match decides, so duplicate likes by the same user make no
                    // difference. The author is not looked up in the store here, unlike in the
                    // count methods.
                    if (comment.CommentType == "Like" && comment.participantId == myInfo.participantId)
                    {
                        return Color.FromRgb(50, 50, 50);

                    }
                }
            }

            return Color.FromRgb(74, 74, 74);
        }
        public static string GetLikeFont(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    if (comment.CommentType == "Like" && comment.participantId == myInfo.participantId)
                    {
                        return "bold";

                    }
                }
            }
            return "normal";
        }
        public static string GetLikesIcon(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    if (comment.CommentType == "Like" && comment.participantId == myInfo.participantId)
                    {
                        return "\uF164";//fa-thumbs-up

                    }
                }
            }

            return "\uF087";//fa-thumbs-o-up
        }
        /// <summary>
        /// Reports whether the current user has liked the post, using the same matching as the
        /// styling methods above.
        /// </summary>
        public static bool GetIsLiked(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    if (comment.CommentType == "Like" && comment.participantId == myInfo.participantId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only post types 1 and 2 are reported as carrying an image; 3 and every other value
        /// return false.
        /// </summary>
        public static bool IsPostWithImage(int postType)
        {
            switch (postType)
            {
                case 1:
                    return true;
                case 2:
                    return true;
                case 3:
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds view models for "Comment" records whose author resolves in the store. The record
        /// order is kept, and callers can sort by CreatedOn with LikeCommentComparer.
        /// </summary>
        public static List<LikeCommentViewModel> GetCommentVM(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            try
            {
                List<LikeCommentViewModel> resultList = new List<LikeCommentViewModel>();
                if (feedModel.ActivityFeedCommentsDtos != null)
                {
                    foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                    {
                        Participants p = DependencyService.Get<IChatSQLClient>().GetParticipant(comment.participantId);

                        if (comment.CommentType.Equals("Comment") && p != null)
                        {
                            // For the current user's own comments, the name, image, initials and
                            // image flag come from myInfo and IsMyComment is set.
                            // HasNoParticipantImage is true exactly when the placeholder image is
                            // used.
                            resultList.Add(new LikeCommentViewModel { CommentId = comment.Id, Subtext = comment.Comment, ParticipantName = comment.participantId == myInfo.participantId ? myInfo.FirstName + " " + myInfo.LastName : p.FirstName + " " + p.LastName, ParticipantImage = comment.participantId == myInfo.participantId ? string.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl : string.IsNullOrWhiteSpace(p.IconUrl) ? "No_Profile.png" : p.IconUrl, Timestamp = GetTimeSinceLastPost(comment.CreatedOn.ToLocalTime()), CreatedOn = comment.CreatedOn, IsMyComment = comment.participantId == myInfo.participantId, firebaseId = comment.FireBaseId, ParticipantInitials = comment.participantId == myInfo.participantId ? GetNameInitials(myInfo.FirstName, myInfo.LastName) : GetNameInitials(p.FirstName, p.LastName), HasNoParticipantImage = comment.participantId == myInfo.participantId ? string.IsNullOrWhiteSpace(myInfo.IconUrl) : string.IsNullOrWhiteSpace(p.IconUrl) });
                        }
                    }
                }

                return resultList;
            }
            catch (Exception ex)
            {
                // On any exception, the caller gets null rather than a partial or empty list, so
                // null must be handled.
                return null;
            }
        }

        /// <summary>
        /// Like GetCommentVM but for "Like" records, with the author's title and company as
        /// Subtext. There is no catch here, so exceptions reach the caller.
        /// </summary>
        public static List<LikeCommentViewModel> GetLikesVM(ActivityFeedModel feedModel, ParticipantInfo myInfo)
        {
            List<LikeCommentViewModel> resultList = new List<LikeCommentViewModel>();
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (Models.CommentModel comment in feedModel.ActivityFeedCommentsDtos)
                {
                    Participants p = DependencyService.Get<IChatSQLClient>().GetParticipant(comment.participantId);

                    if (comment.CommentType.Equals("Like") && p != null)
                    {
                        // ParticipantId is filled for likes but not for comments, and IsMyComment
                        // and firebaseId stay unset.
                        resultList.Add(new LikeCommentViewModel { CommentId = comment.Id, Subtext = GetTitleAndCompany(p), ParticipantId = p.ParticipantId, ParticipantName = comment.participantId == myInfo.participantId ? myInfo.FirstName + " " + myInfo.LastName : p.FirstName + " " + p.LastName, ParticipantImage = comment.participantId == myInfo.participantId ? string.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl : string.IsNullOrWhiteSpace(p.IconUrl) ? "No_Profile.png" : p.IconUrl, Timestamp = GetTimeSinceLastPost(comment.CreatedOn.ToLocalTime()), CreatedOn = comment.CreatedOn, ParticipantInitials = comment.participantId == myInfo.participantId ? GetNameInitials(myInfo.FirstName, myInfo.LastName) : GetNameInitials(p.FirstName, p.LastName), HasNoParticipantImage = comment.participantId == myInfo.participantId ? string.IsNullOrWhiteSpace(myInfo.IconUrl) : string.IsNullOrWhiteSpace(p.IconUrl) });
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Classifies a new post from its text and image bytes as "Comment", "Image",
        /// "ImageWithComment" or "Invalid".
        /// </summary>
        public static string GetFeedPostType(string comment, byte[] imageBytes, bool IsPlaceHolder)
        {
            // On iOS, text flagged as a placeholder is discarded, so a placeholder with an image
            // counts as "Image" and one without an image counts as "Invalid".
            if (Device.RuntimePlatform == Device.iOS & IsPlaceHolder)
            {
                comment = null;
            }

            // Text-only posts need non-whitespace text. A whitespace-only comment with no image is
            // "Invalid", but a whitespace-only comment with an image passes the empty check below
            // and becomes "ImageWithComment".
            if (!string.IsNullOrEmpty(comment) && !string.IsNullOrWhiteSpace(comment) && imageBytes == null)
            {
                return "Comment";
            }
            else if (string.IsNullOrEmpty(comment) && imageBytes != null)
            {
                return "Image";
            }
            else if (!string.IsNullOrEmpty(comment) && imageBytes != null)
            {
                return "ImageWithComment";
            }

            return "Invalid";
        }

        /// <summary>
        /// Builds a sentence such as "Name likes post" or "Name and N people like post". Type 1
        /// selects the like wording and type 2 the comment wording; any other type returns the name
        /// alone.
        /// </summary>
        public static string GetFeedInteractionString(string latestParticipantName, int peopleCount, int commentTypeId)
        {
            string result = latestParticipantName;

            if (commentTypeId == 1)
            {
                if (peopleCount == 1)
                {
                    result += " " + DependencyService.Get<ITranslationManager>().GetText("LikesPost");
                }
                else
                {
                    // The named person is excluded from the "others" count. For example,
                    // peopleCount 3 gives the name, "andTxt", 2 and the plural like phrase.
                    peopleCount--;
                    result += " " + DependencyService.Get<ITranslationManager>().GetText("andTxt") + " " + peopleCount.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("PeopleLikesPost");
                }
            }
            else if (commentTypeId == 2)
            {
                if (peopleCount == 1)
                {
                    result += " " + DependencyService.Get<ITranslationManager>().GetText("CommentsPost");
                }
                else
                {
                    peopleCount--;
                    result += " " + DependencyService.Get<ITranslationManager>().GetText("andTxt") + " " + peopleCount.ToString() + " " + DependencyService.Get<ITranslationManager>().GetText("PeopleCommentPost");
                }
            }

            return result;
        }
    }
}
