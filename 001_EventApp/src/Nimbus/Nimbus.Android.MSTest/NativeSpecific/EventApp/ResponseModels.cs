using System.Collections.Generic;

namespace EventApp
{
    // The answers of the account, sign-in and segment routes that APIClient reads with JsonConvert.
    public class CreateAccountConfirmedEmailResponse
    {
        public bool Success { get; set; }
        public string Username { get; set; }
        public string ErrorCode { get; set; }
    }

    public class VerifyAccountConfirmedEmailResponse
    {
        public bool Success { get; set; }
        public AccountResponseEnum AccountResponse { get; set; }
        public string Password { get; set; }
        public string ErrorCode { get; set; }
    }

    public class LogOnConfirmedEmailResponse
    {
        public bool Valid { get; set; }
        public string SessionIdentifier { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class VerifyUserHashResponse
    {
        public bool Success { get; set; }
        public UserHashDetails UserDetails { get; set; }
    }

    public class UserHashDetails
    {
        public bool IsValidHash { get; set; }
        public string UserId { get; set; }
        public string SessionIdentifier { get; set; }
    }

    public class ParticipantSegment
    {
        public string Title { get; set; }
        public string Introduction { get; set; }
        public List<Segment> Segments { get; set; }
    }

    public class Segment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ChoiceType Type { get; set; }
        public int SortOrder { get; set; }
        public string Value { get; set; }
        public int SelectedChoice { get; set; }
        public List<SegmentChoice> Choices { get; set; }
    }

    public class SegmentChoice
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class SegmentResponse
    {
        public int Id { get; set; }
        public object Value { get; set; }
    }
}
