namespace RenleDex.Forms.Interfaces
{
    public interface ICheckSoftKeys
    {
        bool HasSoftKeys();
        float CalculateNavigationBarHeight();
    }
}
