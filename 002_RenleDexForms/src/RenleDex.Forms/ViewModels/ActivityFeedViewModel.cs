using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RenleDex.Forms.Models;
using Xamarin.Forms;

namespace RenleDex.Forms.ViewModels
{
    /// <summary>
    /// One post of the activity feed as the feed and the post page show it; likes and comments change it.
    /// </summary>
    public class ActivityFeedViewModel : INotifyPropertyChanged
    {
        private string postText;
        private string likesCount;
        private string commentsCount;
        private bool isLiked;
        private string likeFont;
        private Color likeColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ParticipantId { get; set; }
        public string ParticipantName { get; set; }
        public string ParticipantTitleAndCompany { get; set; }
        public string ParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public bool IsMyPost { get; set; }
        public bool IsPostApproved { get; set; }
        public bool IsPostWithImage { get; set; }
        public string TimeSinceLastPost { get; set; }
        public string PostImage { get; set; }
        public string LargeImage { get; set; }
        public int PostImageHeight { get; set; }
        public string ImageRotationOrientation { get; set; }
        public string FirebaseId { get; set; }
        public List<CommentModel> Comments { get; set; }
        public List<LikeCommentViewModel> CommentList { get; set; }
        public List<LikeCommentViewModel> LikeList { get; set; }

        public string PostText
        {
            get { return postText; }
            set { postText = value; OnPropertyChanged(); }
        }

        public string LikesCount
        {
            get { return likesCount; }
            set { likesCount = value; OnPropertyChanged(); }
        }

        public string CommentsCount
        {
            get { return commentsCount; }
            set { commentsCount = value; OnPropertyChanged(); }
        }

        public bool IsLiked
        {
            get { return isLiked; }
            set { isLiked = value; OnPropertyChanged(); }
        }

        public string LikeFont
        {
            get { return likeFont; }
            set { likeFont = value; OnPropertyChanged(); }
        }

        public Color LikeColor
        {
            get { return likeColor; }
            set { likeColor = value; OnPropertyChanged(); }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
