using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EventApp.Models;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Interfaces
{
    public interface IFeedClient
    {
        void LoadParticipants();
        ObservableCollection<ActivityFeedModel> LoadPosts(bool reload);
        Task<BaseResponseModel> CreateActivityFeedPost(FeedPost feedPost);
        Task<ResponseModel> LikeUnlikePost(string activityFeedId, bool isLike);
        Task<ResponseModel> PostComments(string activityFeedId, string commentType, string commentText);
        Task<ResponseModel> UpdateComments(string commentId, string commentType, string commentText);
        Task<ResponseModel> DeleteComments(string commentId);
        Task<ResponseModel> DeleteFeedPost(string feedId);
        Task<ResponseModel> EditFeedPost(string firebaseId, string commentType, string comment);
        Task<List<RecentActivityModel>> GetFeedInteractions();
        Task<ActivityFeedModel> GetActivityFeed(string activityFeedId);
    }
}
