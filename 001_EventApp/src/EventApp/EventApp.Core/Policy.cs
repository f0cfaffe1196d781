namespace EventApp.Core.Model
{
    public class PrivatePolicyInformation
    {
        public bool NewPolicy { get; set; }
        public int PolicyId { get; set; }
        public string Policy { get; set; }
    }

    public class CurrentPolicy
    {
        public int Id { get; set; }
        public string PolicyText { get; set; }
    }

    public class PolicyId
    {
        public int policyId { get; set; }
    }
}
