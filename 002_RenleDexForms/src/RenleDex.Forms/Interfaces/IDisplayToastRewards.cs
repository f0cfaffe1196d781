namespace RenleDex.Forms.Interfaces
{
    public interface IDisplayToastRewards
    {
        void DisplayRewardsToast();
    }
}
